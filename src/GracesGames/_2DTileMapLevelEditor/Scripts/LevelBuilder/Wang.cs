using UnityEngine;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;

namespace GracesGames._2DTileMapLevelEditor.Scripts.LevelBuilder
{
    public enum TileIdentificationMethod
    {
        Index = 0,
        Name
    }
    internal enum MapType {Min,Normal,Hight,OverHight}
    public struct TilesItem
    {
        public Transform _ToCreat;
        public int Pox;
        public int Poy;
        public Transform _parent;
    };
}
