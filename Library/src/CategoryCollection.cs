/*
 * Holds categories as rows of strings, read from and written to text where each line is a row of
 * ';'-terminated items. Parse and ToString roughly undo each other, and CompareTo tells whether
 * two collections share an identical row.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Library
{
    [Serializable]
    public class CategoryCollection : List<string[]>, IComparable
    {
        public static CategoryCollection Parse(string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;
            // Greedy .+ backtracks to the last ';' on a line, so each match ends there and any
            // text after it is dropped; '.' skips newlines, so each line matches apart: "a;b;"
            // then a line "c;x" gives rows {a,b} and {c}.
            Regex r = new Regex(@"(?i:(?<value>(?:(?:.)+[;])+))");
            MatchCollection mc = r.Matches(s);

            if (mc.Count != 0 && mc[0].Success)
            {
                CategoryCollection categoryCollection = new CategoryCollection();
                foreach(Match match in mc)
                    categoryCollection.Add((match.Groups["value"].Value.Remove(match.Groups["value"].Value.Length-1, 1)).Split(';'));
                
                return categoryCollection;
            }
            else
            {
                throw new Exception("Неверный ввод");
            }
        }

        public override string ToString()
        {
            string str = "";
            bool first = true;
            foreach (string[] st in this)
            {
                if (!first)
                    str += "\n";
                foreach (string s in st)
                {
                    str += (s + ";");
                }
                first = false;
            }
            if(str=="")
                return "Нет категорий";
            return str;
        }

        #region IComparable

        public int CompareTo(object obj)
        {
            // Gives 0 once any row of obj matches any row of this in length and every item
            // (ordinal ==), else 1; never negative, and throws if obj is not a CategoryCollection.
            foreach (string[] s in ((CategoryCollection)obj))
            {
                foreach (string[] s1 in this)
                {
                    if (s.Length == s1.Length)
                    {
                        int i;
                        for (i = 0; i != s.Length; i++)
                        {
                            if (s[i] != s1[i])
                            {
                                break;
                            }
                        }

                        if (i == s.Length)
                            return 0;
                    }
                }
            }
            return 1;
        }

        #endregion
    }
}
