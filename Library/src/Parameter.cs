/*
 * Identifies a parameter by a group name of letters plus a dotted list of numbers, written like
 * "P1.2". Parse accepts text only when ToString rebuilds it exactly; Compare2 (behind ==, != and
 * the static Equals) and the instance Compare order by group name, then numbers pairwise, then
 * count.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace Library
{
    [Serializable]
    public class Parameter : IComparer, IComparable
    {
        private string groupName = String.Empty;
        private uint[] parameterNumber = new uint[] { };

        public Parameter(string grName, params uint[] prmNumber)
        {
            GroupName = grName;
            parameterNumber = new uint[prmNumber.Length];
            // The numbers are copied, so later edits to the caller's array do not reach this
            // instance, whereas the ParameterNumber setter keeps the array it is given.
            Array.Copy(prmNumber, parameterNumber, prmNumber.Length);
        }

        public Parameter()
        {
        }

        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }
        public uint[] ParameterNumber
        {
            get { return parameterNumber; }
            set { parameterNumber = value; }
        }

        public override string ToString()
        {
            string result = groupName;
            // Each number is followed by '.', and the last one is removed after: "P" with {1, 2}
            // builds "P1.2." and returns "P1.2"; with no numbers only the group name is returned.
            foreach (uint number in parameterNumber)
                result += number + ".";
            if (parameterNumber != null && parameterNumber.Length != 0)
            {
                result=result.Remove(result.Length -1);
            }
            return result;
        }

        #region Compare

        /// <summary>
        /// Hides object.Equals(object, object) for this type; through Compare2 two nulls are equal
        /// and a null against a Parameter is not.
        /// </summary>
        public static bool Equals(object obj1, object obj2)
        {
            if (Compare2(obj1, obj2) == 0)
                return true;
            else
                return false;
        }
        public static bool operator ==(Parameter a, Parameter b)
        {
            return Equals(a, b);
        }
        public static bool operator !=(Parameter a, Parameter b)
        {
            return !Equals(a, b);
        }
        public static int Compare2(object x, object y)
        {
            if (x == null && y == null)
                return 0;
            // Any non-Parameter, a single null included, gives -1, so such pairs are unequal in
            // either order.
            if (!(x is Parameter) || !(y is Parameter))
                return -1;

            int result = string.Compare(((Parameter)x).groupName, ((Parameter)y).groupName);

            if (result == 0)
            {
                int count=(((Parameter)x).parameterNumber.Length >= ((Parameter)y).parameterNumber.Length
                    ? ((Parameter)y).parameterNumber.Length
                    : ((Parameter)x).parameterNumber.Length);

                for(int index=0; index<count;index++)  
                {
                    // Numbers are compared pairwise over the shorter list; if that prefix matches,
                    // the shorter list sorts first: P1.2 vs P1.3 gives -1, and P1 vs P1.2 gives 1
                    // - 2 = -1.
                    result = (int)((Parameter)x).parameterNumber[index] - (int)((Parameter)y).parameterNumber[index];
                    if (result != 0)
                    {
                        break;
                    }
                }
                if (result == 0)
                    result = ((Parameter)x).parameterNumber.Length - ((Parameter)y).parameterNumber.Length;
            }
      
            return result;
        }

        public int Compare(object x, object y)
        {
            // Unlike Compare2 there is no both-null case, so two nulls give -1 here.
            if (!(x is Parameter) || !(y is Parameter))
                return -1;

            int result = string.Compare(((Parameter)x).groupName, ((Parameter)y).groupName);

            if (result == 0)
            {
                int count = (((Parameter)x).parameterNumber.Length >= ((Parameter)y).parameterNumber.Length
                    ? ((Parameter)y).parameterNumber.Length
                    : ((Parameter)x).parameterNumber.Length);

                for (int index = 0; index < count; index++)
                {
                    result = (int)((Parameter)x).parameterNumber[index] - (int)((Parameter)y).parameterNumber[index];
                    if (result != 0)
                    {
                        break;
                    }
                }
                if (result == 0)
                    result = ((Parameter)x).parameterNumber.Length - ((Parameter)y).parameterNumber.Length;
            }

            return result;
        }

        #endregion
        
        public int CompareTo(object obj)
        {
            return Compare(this, obj);
        }

        public static Parameter Parse(string s)
        {
            // Group 1 takes the letters and group 2 the dotted digits; a token must start the
            // string or follow whitespace, and end it or precede whitespace.
            Regex regex = new Regex(@"(?:^|\s)([A-Za-z]+)((?:[0-9]+\.)*(?:[0-9])+)(?:\s|$)");
            MatchCollection matches = regex.Matches(s);
            
            // Exactly two tokens are rejected here; larger counts reach the round-trip check
            // below, which fails because only the first token is kept.
            if (matches.Count == 2)
            {
                throw new Exception("Найдено больше двух совпадений");
            }
            
            Parameter parameter = new Parameter();
            if(matches.Count !=0)
            {                
                if(matches[0].Success)
                {
                    parameter.GroupName = matches[0].Groups[1].Value;
                    // The digit runs of group 2 become the numbers, so "P1.20" gives {1, 20}; a
                    // run past uint range makes UInt32.Parse throw.
                    regex = new Regex(@"[0-9]+");
                    MatchCollection numberMatches = regex.Matches(matches[0].Groups[2].Value);
                    parameter.ParameterNumber = new uint[numberMatches.Count];
                    int i=0;
                    foreach (Match match in numberMatches)
                    {
                        parameter.ParameterNumber[i++] = UInt32.Parse(match.Value);
                    }
                  
                }

                // The rebuilt text must equal the input, which rejects surrounding spaces and
                // leading zeros: "P01.2" parses to {1, 2}, rebuilds as "P1.2" and throws.
                if (parameter.ToString() != s)
                {
                    throw new Exception("Некорректное значение");
                }
            }
            else
            {
                throw new Exception("Совпадения не найдены");
            }

            return parameter;
        }

    }
}
