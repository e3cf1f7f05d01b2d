/*
 * Wraps text by turning a space into a line break once more than 60 characters have gone by since
 * the last break. That space is dropped, words are never split, and null is returned as null.
 */
using System;

namespace Library
{
    public class StringMethod
    {
        public static String StringCarry(String inputStr)
        {
            if (inputStr == null)
                return inputStr;

            String returnStr = "";
            int strln = 0;
            foreach (char ch in inputStr)
            {
                if (ch == ' ' && strln > 60)
                {
                    returnStr = returnStr + "\n";
                    strln = 0;
                }
                else
                {
                    returnStr = returnStr + ch;
                    strln++;
                }
            }
            return returnStr;
        }

    }
}
