/*
 * Pairs a key with a value and gives a comparer for pairs of CharaBehavior and float. The comparer
 * looks only at the float, so a List.Sort with it puts pairs in ascending order of that value.
 */
using System.Collections.Generic;

namespace chUtils
{
    public class Pair<K,V>
    {
        private K chr;
        private V len;

        public Pair(K k, V v) { chr = k; len = v; }

        public K Chara
        {
            get { return chr; }
            set { chr = value; }
        }

        public V Length
        {
            get { return len; }
            set { len = value; }
        }

    }

    /// <summary>
    /// чтобы сортировать по возрастанию 
    /// </summary>
    public class CompareFindList : IComparer<Pair<CharaBehavior,float>>
    {
        /// <summary>
        /// Returns 1, 0 or -1 by Length alone; lengths 2.5 and 1.0 give 1, so the 1.0 pair sorts
        /// first.
        /// </summary>
        public int Compare(Pair<CharaBehavior,float> x, Pair<CharaBehavior,float> y)
        {
            Pair<CharaBehavior,float> a = (Pair<CharaBehavior,float>)x;
            Pair<CharaBehavior,float> b = (Pair<CharaBehavior,float>)y;

            if (a.Length == b.Length)
                return 0;

            if (a.Length > b.Length)
                return 1;

            return -1;
        }

    }
}
