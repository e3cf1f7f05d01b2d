/*
 * Provides a serializable list type for IRecord items with no added behaviour.
 */
using System.Collections.Generic;

namespace Library.StructDataIm
{
    [System.Serializable]
    public class RecordCollection : List<IRecord>
    {
        public RecordCollection()
        {
        }
    }
}
