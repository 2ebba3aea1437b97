/*
 * The tile prefabs a level is built from. Order: 0 Chunk, 1 Fixation, 2 Switch, 3 Boom, 4 Bar,
 * 5 DoubleBall (the index is the tile kind in the level data).
 */
using UnityEngine;

namespace GracesGames._2DTileMapLevelEditor.Scripts
{
    public class Tileset : ScriptableObject
    {
        public GameObject[] Tiles;
    }
}
