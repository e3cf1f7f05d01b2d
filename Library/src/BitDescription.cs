/*
 * Pairs a bit number with a text description, and keeps such pairs in a list that can be searched
 * by bit number.
 */
using System;
using System.Collections.Generic;

namespace Library
{
    [Serializable]
    public class BitDescription
    {
        private string _description;
        private int _bitNumber;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public int BitNumber
        {
            get { return _bitNumber; }
            set { _bitNumber = value; }
        }
    }

      [Serializable]
    public class BitDescriptionCollection : List<BitDescription>
    {
        private int _numberBit;

        public BitDescription Find(int numberBit)
        {
            // The key goes in a field because the predicate given to List.Find takes only the
            // entry; the first entry with that BitNumber is returned, or null if none has it.
            _numberBit = numberBit;
            return base.Find(FindNumberBit);
        }
        private bool FindNumberBit(BitDescription bitDescription)
        {
            if (_numberBit == bitDescription.BitNumber)
                return true;
            return false;
        }
    }
}
