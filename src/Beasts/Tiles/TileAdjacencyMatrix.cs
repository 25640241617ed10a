/*
 * Stores an undirected adjacency graph between tiles, keyed by their GameObjects, with each link
 * recorded in both tiles' lists and counted once in numAdjacencies. Because Unity does not
 * serialize dictionaries, the graph is flattened into three hidden lists before serialization and
 * rebuilt from them after deserialization. The visibility, scale and colour settings are set in
 * the inspector and exposed read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    public class TileAdjacencyMatrix : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Kept symmetric by AddAdjacency and RemoveAdjacency: if A lists B, B lists A.
        /// </summary>
        private Dictionary<GameObject, List<GameObject>> adjacencies = new Dictionary<GameObject, List<GameObject>>();
        /// <summary>
        /// Counts undirected links, so one link between A and B adds 1 even though it occupies two
        /// list entries.
        /// </summary>
        private int numAdjacencies;

        [SerializeField]
        private bool    _isVisible = true;
        public  bool    isVisible { get { return _isVisible; }}

        [SerializeField, ShowIfBool("_isVisible")]
        private float   _scale     = 1f;
        public  float   scale      { get { return _scale;     }}

        [SerializeField, ShowIfBool("_isVisible")]
        private Color   _color = Color.red;
        public  Color   color  { get { return _color; }}

        [SerializeField, HideInInspector]
        private List<GameObject> serializedAdjacencyKeys     = new List<GameObject>();
        [SerializeField, HideInInspector]
        private List<int>        serializedAdjacencyLengths  = new List<int>();
        [SerializeField, HideInInspector]
        private List<GameObject> serializedAdjacencyValues   = new List<GameObject>();

        public List<Tile>   GetAdjacentTiles(Tile tile)
        {
            List<Tile> tiles = new List<Tile>();

            if (adjacencies.ContainsKey(tile.gameObject))
            {
                foreach (GameObject adjacencyObject in adjacencies[tile.gameObject])
                {
                    // The Unity null check skips destroyed objects, and objects without a Tile are
                    // left out; a tile with no entry yields an empty list.
                    Tile adjacentTile = adjacencyObject ? adjacencyObject.GetComponent<Tile>() : null;

                    if (adjacentTile)
                    {
                        tiles.Add(adjacentTile);
                    }
                }
            }

            return tiles;
        }

        public void         AddAdjacency(Tile tile1, Tile tile2)
        {
            // The && short-circuits: the reverse link is tried only when the forward link was new,
            // and the count rises only when both directions were new.
            if (AddMonodirectionalAdjacency(tile1, tile2) && AddMonodirectionalAdjacency(tile2, tile1))
            {
                numAdjacencies += 1;
            }
        }

        private bool         AddMonodirectionalAdjacency(Tile fromTile, Tile toTile)
        {
            if (!adjacencies.ContainsKey(fromTile.gameObject))
            {
                adjacencies.Add(fromTile.gameObject, new List<GameObject>());
            }

            List<GameObject> adjacencyList = adjacencies[fromTile.gameObject];
            if (!adjacencyList.Contains(toTile.gameObject))
            {
                adjacencyList.Add(toTile.gameObject);
                return true;
            }

            return false;
        }        

        public void         RemoveAdjacency(Tile tile1, Tile tile2)
        {
            // Mirrors AddAdjacency: the count drops only when both directions were present and
            // removed.
            if (RemoveMonodirectionalAdjacency(tile1, tile2) && RemoveMonodirectionalAdjacency(tile2, tile1))
            {
                numAdjacencies -= 1;
            }
        }

        /// <summary>
        /// Returns false if the link was absent.
        /// </summary>
        private bool        RemoveMonodirectionalAdjacency(Tile fromTile, Tile toTile)
        {
            if (adjacencies.ContainsKey(fromTile.gameObject))
            {
                return adjacencies[fromTile.gameObject].Remove(toTile.gameObject);
            }

            return false;
        }

        public bool         AreTilesAdjacent(Tile tile1, Tile tile2)
        {
            // Only tile1's list is consulted, relying on the links being symmetric.
            return ((adjacencies.ContainsKey(tile1.gameObject) && adjacencies[tile1.gameObject].Contains(tile2.gameObject)));
        }

        public int          GetNumberOfAdjacencies()
        {
            return numAdjacencies;
        }

        

        public void Clear()
        {
            adjacencies.Clear();
            numAdjacencies = 0;
        }

        public void OnBeforeSerialize()
        {
            // The lists are cleared first so repeated serialization does not append duplicates.
            serializedAdjacencyKeys.Clear();
            serializedAdjacencyLengths.Clear();
            serializedAdjacencyValues.Clear();

            var enumerator = adjacencies.GetEnumerator();
            while (enumerator.MoveNext())
            {
                GameObject key = enumerator.Current.Key;
                List<GameObject> adjacencyList = enumerator.Current.Value;

                serializedAdjacencyKeys.Add(key);

                // Example: A:[B,C], B:[A], C:[A] flattens to keys [A,B,C], lengths [2,1,1] and
                // values [B,C,A,A]; each key's values sit contiguously in key order, which
                // OnAfterDeserialize depends on.
                serializedAdjacencyLengths.Add(adjacencyList.Count);

                foreach (GameObject adjacentObject in adjacencyList)
                {
                    serializedAdjacencyValues.Add(adjacentObject);
                }
            }

        }

        public void OnAfterDeserialize()
        {
            adjacencies = new Dictionary<GameObject, List<GameObject>>();
            numAdjacencies = 0;

            int adjacencyValueIndex = 0;
            for (int i = 0; i < serializedAdjacencyKeys.Count; i++)
            {
                GameObject key = serializedAdjacencyKeys[i];
                List<GameObject> adjacentTiles = new List<GameObject>();
                int numAdjacentTiles = serializedAdjacencyLengths[i];
                numAdjacencies += numAdjacentTiles;

                // adjacencyValueIndex is where the current key's run of values starts in the flat
                // list.
                for (int j = adjacencyValueIndex; j < adjacencyValueIndex + numAdjacentTiles; j++)
                {
                    GameObject value = serializedAdjacencyValues[j];
                    adjacentTiles.Add(value);
                }

                adjacencies.Add(key, adjacentTiles);
                adjacencyValueIndex += numAdjacentTiles;
            }
            // Each link was counted from both ends, so the total is halved: lengths [2,1,1] sum to
            // 4 and give 2 links.
            numAdjacencies = numAdjacencies / 2;
        }
    } 
}
