/*
 * Builds levels under TileLevelParent from config/LevelPlist and keeps the block pools: plain
 * blocks go back to mGameData.tempLoadingPool, the other block kinds to pools of their own.
 */
using System.Collections.Generic;
using CommonWorkFlow;
using SimpleJson;
using UnityEngine;

namespace GracesGames._2DTileMapLevelEditor.Scripts.LevelBuilder
{
    /// <summary>
    /// Awake reads the level config once. OnInitLevelData then builds a level and switches on the
    /// battle objects. Blocks come back through EnQueueChunkPool or EnQueueFixtionPool and are
    /// reused by later builds.
    /// </summary>
    public class LevelBuilder : MonoBehaviour
    {
        public Tileset tileset;
        public GameObject TileLevelParent;

        // 每关一条字符串 "名字%{json}%格子"，json 里是道具权重 AddHeard、scattering、Spliting、Null
        [HideInInspector]
        public JsonArray LevelDBPlist;
        [HideInInspector]
        public List<JsonObject> levelItemDB = new List<JsonObject>();

        // 当前关卡的方块（MapRoot.BaseColliders 是同一个列表，每次加载清空重填）
        public List<ChunkCollider> _AllChunkSqueue = new List<ChunkCollider>();

        private Dictionary<string, Queue<ChunkCollider>> mFixtionPool = new Dictionary<string, Queue<ChunkCollider>>();   //非普通方块，按预制体名分池
        private List<GameObject> mOtherTiles = new List<GameObject>();      //不是方块的格子（Bar、DoubleBall），下次加载时销毁
        private MapRoot mMapRoot;
        private static readonly Vector3 PoolPosition = new Vector3(-120f, 0f, 0f);     //回池的方块移出场地

        void Awake()
        {
            this.mMapRoot = this.GetComponent<MapRoot>();
            // levelItemDB gets one entry per LevelDBPlist entry, in the same order, so one index
            // serves both. An entry without a second % part throws here.
            this.LevelDBPlist = SimpleJson.SimpleJson.DeserializeObject<JsonArray>(Resources.Load<TextAsset>("config/LevelPlist").text);
            for (int i = 0; i < this.LevelDBPlist.Count; i++)
            {
                string[] strs = this.LevelDBPlist[i].ToString().Split('%');
                this.levelItemDB.Add(SimpleJson.SimpleJson.DeserializeObject<JsonObject>(strs[1]));
            }
        }

        #region Level
        /// <summary>
        /// 开始第 level 关（从 1 数起）
        /// </summary>
        public void OnInitLevelData(int level)
        {
            // The level is clamped to the valid range: with 25 levels, level 30 loads index 24,
            // and level 0 loads index 0.
            int index = Mathf.Clamp(level, 1, this.LevelDBPlist.Count) - 1;
            string[] strs = this.LevelDBPlist[index].ToString().Split('%');
            // Stays false while tiles are laid and the battle is set up; the callback sets it back
            // to true at its end.
            this.mMapRoot.isLoadingFinish = false;
            this.mMapRoot.initPropCreate(this.levelItemDB[index]);
            // LoadLevelUsingStr calls this callback itself once every tile is placed, before it
            // returns.
            this.LoadLevelUsingStr(strs[2], () =>
            {
                // MapRoot gets the same list object, not a copy.
                this.mMapRoot.BaseColliders = this._AllChunkSqueue;
                int count = 0;
                for (int i = 0; i < this._AllChunkSqueue.Count; i++)
                {
                    // Only block tiles reach this list, so the count leaves out fixation blocks as
                    // well as Bar and DoubleBall tiles.
                    if (this._AllChunkSqueue[i].SquareType != ColliderSquareType.fixation)
                        count++;
                }
                mGameData.currentSquareCount = count;   //能打碎的方块数

                BBGun shootGun = this.mMapRoot.shootGun;
                shootGun.MovingColliderTrans.gameObject.SetActive(true);
                shootGun.InitBallList();
                this.mMapRoot.gameMargin.SetActive(true);
                UIBattle uIBattle = PanelManager.instance.uIBattle;
                uIBattle.InitPropCount();
                uIBattle.propGameObj.SetActive(true);
                this.mMapRoot.isLoadingFinish = true;
            });
        }

        /// <summary>
        /// 摆放格子。格式 "x,y,kind,score,color;..."：x 0..9、y 0..10 是 TileLevelParent 下的整数本地坐标，
        /// kind 是 Tileset.Tiles 的下标（0 Chunk、1 Fixation、2 Switch、3 Boom、4 Bar、5 DoubleBall），
        /// score 是方块分数，color 是 RRGGBBAA（只有普通方块用）；score、color 可省略（1、FFFFFFFF）
        /// </summary>
        public void LoadLevelUsingStr(string tiles, Callback done)
        {
            // Non-block tiles are destroyed rather than pooled. Clear only drops the list's
            // references; blocks still in it are not sent to a pool here.
            for (int i = 0; i < this.mOtherTiles.Count; i++)
            {
                Destroy(this.mOtherTiles[i]);
            }
            this.mOtherTiles.Clear();
            this._AllChunkSqueue.Clear();

            // "3,5,0,2,FF0000FF" places a plain block at (3, 5) with score 2 in red; "4,7,1"
            // places a fixation block with score 1 in white. A trailing ';' leaves an empty item,
            // which is skipped.
            string[] items = tiles.Split(';');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                if (item.Length == 0)
                    continue;
                string[] f = item.Split(',');
                int score = f.Length > 3 ? int.Parse(f[3]) : 1;
                string color = f.Length > 4 ? f[4].Trim() : "FFFFFFFF";
                this.PlaceTile(int.Parse(f[0]), int.Parse(f[1]), int.Parse(f[2]), score, color);
            }

            if (done != null)
                done();
        }

        private void PlaceTile(int x, int y, int kind, int score, string color)
        {
            // A kind outside Tileset.Tiles throws here.
            GameObject prefab = this.tileset.Tiles[kind];
            ChunkCollider chunk = null;
            if (kind == 0)
            {
                List<ChunkCollider> pool = mGameData.tempLoadingPool;
                if (pool.Count > 0)
                {
                    // Taking from the end of the shared list avoids shifting the remaining items.
                    chunk = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                }
            }
            else
            {
                Queue<ChunkCollider> pool;
                // Queues are keyed by prefab name, which matches the name given to new instances
                // below.
                if (this.mFixtionPool.TryGetValue(prefab.name, out pool) && pool.Count > 0)
                    chunk = pool.Dequeue();
            }

            if (chunk == null)
            {
                // Only used when no pooled block of this kind is free.
                GameObject go = Instantiate(prefab, this.TileLevelParent.transform);
                go.name = prefab.name;      //回池时按名字分类
                chunk = go.GetComponent<ChunkCollider>();
                if (chunk == null)
                {
                    // Bar、DoubleBall 不是方块，不进列表
                    BaseCollider tile = go.GetComponent<BaseCollider>();
                    tile.SetingLocalPosition(x, y);
                    tile.ReSetingLocalPosition();
                    this.mOtherTiles.Add(go);
                    return;
                }
            }

            // Pooled blocks were moved to PoolPosition, so they are reparented without keeping
            // world position and then placed by grid coordinates.
            chunk.transform.SetParent(this.TileLevelParent.transform, false);
            chunk.SetingLocalPosition(x, y);
            chunk.ReSetingLocalPosition();
            chunk.initChunk(score);
            chunk.ColorInit(color);
            chunk.ResetChunk();
            chunk.ShowThisCollider();
            this._AllChunkSqueue.Add(chunk);
        }
        #endregion

        #region Pool
        public void EnQueueChunkPool(ChunkCollider chunk)
        {
            // The Contains check stops a block from being pooled twice; a second copy could be
            // handed out to two grid cells.
            if (mGameData.tempLoadingPool.Contains(chunk))
                return;
            chunk.transform.position = PoolPosition;
            mGameData.tempLoadingPool.Add(chunk);
        }

        public void EnQueueFixtionPool(ChunkCollider chunk)
        {
            Queue<ChunkCollider> pool;
            // Queues are created on first use. Plain blocks belong in EnQueueChunkPool, because
            // PlaceTile reads these queues only for kinds other than 0.
            if (!this.mFixtionPool.TryGetValue(chunk.name, out pool))
            {
                pool = new Queue<ChunkCollider>();
                this.mFixtionPool.Add(chunk.name, pool);
            }
            if (pool.Contains(chunk))
                return;
            chunk.transform.position = PoolPosition;
            pool.Enqueue(chunk);
        }
        #endregion
    }
}
