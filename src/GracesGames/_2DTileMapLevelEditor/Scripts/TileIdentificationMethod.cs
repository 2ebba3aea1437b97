/*
 * Tiles are identified either by index, which is the default 0, or by name.
 */
using System;

namespace GracesGames._2DTileMapLevelEditor.Scripts
{
    public enum TileIdentificationMethod
    {
        Index = 0,
        Name
    }
}
