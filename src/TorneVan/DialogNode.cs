/*
 * A serializable dialog graph node. It holds an ID, a type that is set at construction and read
 * through get_type, a GUI position kept as two floats, and general int, bool and string fields.
 */
using UnityEngine;

namespace TorneVan
{
    [System.Serializable]
    public class DialogNode
    {
        public int ID;

        [SerializeField]
        dialognodetype _type;

        public float guiposX;
        public float guiposY;
        public int fieldIndex1;
        public int fieldIndex2;
        public bool bool1;
        public string string1 = string.Empty;

        public DialogNode(int mID, dialognodetype ntype, Vector2 pos)
        {
            ID = mID;
            _type = ntype;
            guiposX = pos.x;
            guiposY = pos.y;
        }

        public dialognodetype get_type()
        {
            return _type;
        }
    }
}
