/*
 * Holds a list of allowed values, each with an optional text label, and refuses to add an item
 * whose value compares equal to one already present. Duplicate checks store the value being
 * searched for in a private field, then run a predicate over the list that reads that field, so
 * the field must be set immediately before each search.
 */
using System;
using System.Collections.Generic;

namespace Library
{
    /// <summary>
    /// A single allowed value with its label.
    /// </summary>
    [Serializable]
    public class RangeItem
    {
        private string _description;
        private object _value;

        public RangeItem(object value, string description)
        {
            _value = value;
            _description = description;
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        /// <summary>
        /// Gives value and label joined by ": ", e.g. 1 and "On" give "1: On".
        /// </summary>
        public override string ToString()
        {
            return _value + ": " + _description;
        }
    }

    [Serializable]
    public class RangeItemCollection : List<RangeItem>
    {
        private object _findValue;
        private RangeItem _rangeItem;

        /// <summary>
        /// Builds the list pairwise from two parallel arrays; see AddRange for its rules.
        /// </summary>
        public RangeItemCollection(object[] value, string[] description)
        {
            AddRange(value, description);
        }

        public RangeItemCollection()
        {
        }

        /// <summary>
        /// Throws a plain Exception on a duplicate value. This hides List.Add, so a call through a
        /// List&lt;RangeItem&gt; reference skips the check.
        /// </summary>
        public new void Add(RangeItem r)
        {
            if (Exists(r)) throw new Exception("Такое значение существует");
            base.Add(r);
        }

        /// <summary>
        /// description must be at least as long as value, or indexing throws. A duplicate stops the
        /// loop with an exception, leaving the earlier items added.
        /// </summary>
        public void AddRange(object[] value, string[] description)
        {
            for (int j = 0; j < value.Length; j++)
            {
                RangeItem t = new RangeItem(value[j], description[j]);
                Add(t);
            }
        }

        public bool Exists(RangeItem r)
        {
            _rangeItem = r;
            return base.Exists(FindRangeItem);
        }

        public bool Exists(object value)
        {
            _findValue = value;
            return base.Exists(FindRangeItemValue);
        }

        private bool FindRangeItem(RangeItem r)
        {
            // Values must implement IComparable; CompareTo between different boxed types, such as
            // int and long, usually throws ArgumentException.
            if (((IComparable)_rangeItem.Value).CompareTo(r.Value) == 0)
                return true;
            return false;
        }
        private bool FindRangeItemValue(RangeItem r)
        {
            if (((IComparable)_findValue).CompareTo(r.Value) == 0)
                return true;
            return false;
        }
    }
}
