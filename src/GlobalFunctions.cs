/*
 * Static helpers for screen geometry, list and string conversion, and a line-based
 * <tag>value</tag> text format. GetAngle, GetRectangleFrom2Points, GetCenter and
 * ReduceToFirstQuadrantAngleGra work on points and angles. Each Read*Attribute method tests one
 * line for one tag and parses the text that is left once the tags are stripped.
 * WriteAttributeInFile writes lines in that same shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    static class GlobalFunctions
    {
        /// <summary>
        /// Get angle from v1 to v2 in radians
        /// </summary>
        public static float GetAngle(Vector2 v1, Vector2 v2)
        {
            // Works in screen coordinates, where Y grows downward, and equals atan2(dy, dx) + π
            // wrapped into [0, 2π): 0 when v2 is left of v1, π/2 above, π to the right, 3π/2
            // below.
            Vector2 Vpuente2 = new Vector2(v2.X - v1.X, v2.Y - v1.Y);
            // Points that share a column or a row return the exact axis angles; identical points
            // pass both blocks, atan then gets 0/0 and NaN is returned.
            if (Vpuente2.X == 0)
            {
                if (Vpuente2.Y < 0)
                    return MathHelper.PiOver2;
                else if (Vpuente2.Y > 0)
                    return MathHelper.Pi + MathHelper.PiOver2;
            }
            if (Vpuente2.Y == 0)
            {
                if (Vpuente2.X < 0)
                    return 0;
                else if (Vpuente2.X > 0)
                    return MathHelper.Pi;
            }

            // a is the acute angle in (0, π/2). The three tests below can each fire, and together
            // they map a by quadrant: left-up keeps a, right-up gives π - a, right-down π + a,
            // left-down 2π - a. Example: v1 (0,0) and v2 (3,-3) give a = π/4, then 3π/4.
            float deltaAngle = (float)Math.Atan((Math.Abs(Vpuente2.Y)) / (Math.Abs(Vpuente2.X)));

            if (Vpuente2.X < 0 || Vpuente2.Y > 0)
                deltaAngle = MathHelper.Pi - deltaAngle;

            if (Vpuente2.X < 0 || Vpuente2.Y < 0)
                deltaAngle = MathHelper.Pi + deltaAngle;

            if (Vpuente2.X > 0 || Vpuente2.Y < 0)
                deltaAngle = MathHelper.Pi * 2f - deltaAngle;

            if (deltaAngle < 0)
                deltaAngle += (float)Math.PI * 2;

            return deltaAngle;
        }

        /// <summary>
        /// Get a rectangle with the specifiec points
        /// </summary>
        public static Rectangle GetRectangleFrom2Points(Point p1, Point p2)
        {
            int yMenor;
            int yMayor;
            int xMenor;
            int xMayor;

            // Each axis is sorted so the size is never negative; the far edge is exclusive, e.g.
            // (5,10) and (2,4) give X 2, Y 4, width 3, height 6, and equal points give an empty
            // rectangle.
            if (p1.X < p2.X)
            {
                xMenor = p1.X;
                xMayor = p2.X;
            }
            else
            {
                xMenor = p2.X;
                xMayor = p1.X;
            }

            if (p1.Y < p2.Y)
            {
                yMenor = p1.Y;
                yMayor = p2.Y;
            }
            else
            {
                yMenor = p2.Y;
                yMayor = p1.Y;
            }

            return new Rectangle(xMenor, yMenor, xMayor - xMenor, yMayor - yMenor);
        }

        /// <summary>
        /// Reduce un angulo en sistema Grado a su equivalente entre 0 y 360.
        /// </summary>
        public static double ReduceToFirstQuadrantAngleGra(double AngleGra)
        {
            // Steps by 360 until in range, so the result lies in [0, 360]: -30 gives 330, 725
            // gives 5, and exactly 360 stays 360 because only values above it are reduced.
            if (AngleGra < 0)
                for (; AngleGra < 0; AngleGra += 360) { };
            if (AngleGra > 360)
                for (; AngleGra > 360; AngleGra -= 360) { };

            return AngleGra;
        }

        public static string[] GetStringArrayFromList(List<string> lista)
        {
            string[] ret = new string[lista.Count];
            for (int i = 0; i < lista.Count; i++)
            {
                ret[i] = lista[i];
            }

            return ret;
        }

        public static List<string> GetStringListFromArray(string[] array)
        {
            List<string> ret = new List<string>();
            for (int i = 0; i < array.Length; i++)
            {
                ret.Add(array[i]);
            }

            return ret;
        }

        public static Vector2 GetCenter(Point p1, Point p2)
        {
            // The halves are integer-divided before conversion, so odd spans truncate toward zero
            // and the result depends on argument order: (0,0),(3,5) gives (1,2), but (3,0),(0,0)
            // gives (2,0).
            return new Vector2(p1.X + (p2.X - p1.X) / 2, p1.Y + (p2.Y - p1.Y) / 2);
        }

        /// <summary>
        /// Splits into chunks of maxLength characters; a final, possibly empty, chunk is always
        /// added, so "abcd" with 2 yields "ab", "cd", "".
        /// </summary>
        public static List<string> GetSubstrings(string message, int maxLength)
        {
            // An empty message yields one empty string; a maxLength of zero or less closes a chunk
            // after every character.
            List<string> lstRet = new List<string>();

            string s = "";
            int counter = 0;// reinicio el cconteo

            for (int i = 0; i < message.Length; i++)
            {
                s += message[i];
                counter++;

                if (counter >= maxLength)
                {
                    counter = 0;
                    lstRet.Add(s);
                    s = "";
                }
            }

            lstRet.Add(s);
            return lstRet;
        }

        public static bool Contains(List<String> list, string s)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Case-insensitive match under the current culture's rules; returns at the first
                // hit.
                if (String.Compare(list[i], s, true) == 0) // si es igual
                    return true;
            }

            return false;
        }

        #region Read Stuff

        public static bool ReadIntAttribute(string line, string attributeString, ref int value)
        {
            // Unlike the other readers, this one zeroes value even when the tag is absent, so a
            // miss leaves 0.
            value = 0;
            if (line.Contains("<" + attributeString + ">"))
            {
                // Only the two tags are removed; any other text left on the line reaches
                // int.Parse, which accepts surrounding whitespace but throws on anything else.
                line = line.Replace("<" + attributeString + ">", "");
                line = line.Replace("</" + attributeString + ">", "");
                value = int.Parse(line);
                return true;
            }
            return false;
        }

        public static bool ReadDoubleAttribute(string line, string attributeString, ref double value)
        {
            if (line.Contains("<" + attributeString + ">"))
            {
                line = line.Replace("<" + attributeString + ">", "");
                line = line.Replace("</" + attributeString + ">", "");
                // double.Parse follows the current culture, so the decimal separator in the file
                // must match it.
                value = double.Parse(line);
                return true;
            }
            return false;
        }

        public static bool ReadBoolAttribute(string line, string attributeString, ref bool value)
        {
            if (line.Contains("<" + attributeString + ">"))
            {
                line = line.Replace("<" + attributeString + ">", "");
                line = line.Replace("</" + attributeString + ">", "");
                value = bool.Parse(line);
                return true;
            }
            return false;
        }

        public static bool ReadStringAttribute(string line, string attributeString, ref string value)
        {
            if (line.Contains("<" + attributeString + ">"))
            {
                line = line.Replace("<" + attributeString + ">", "");
                line = line.Replace("</" + attributeString + ">", "");
                value = line;
                return true;
            }
            return false;
        }

        public static bool ReadEnumDurezaAttribute(string line, string attributeString, ref TileGrid.EnumDureza value)
        {
            if (line.Contains("<" + attributeString + ">"))
            {
                line = line.Replace("<" + attributeString + ">", "");
                line = line.Replace("</" + attributeString + ">", "");

                // Compares the text, ignoring case, with the names of enum values 0 through 25,
                // and throws when none of them matches.
                for (int i = 0; i <= 25; i++)
                {
                    if (String.Compare(((TileGrid.EnumDureza)i).ToString(), line, true) == 0)
                    {
                        value = (TileGrid.EnumDureza)i;
                        return true;
                    }
                }
                throw new Exception("Valor '" + line + "' no encontrado en EnumDureza");
            }
            return false;
        }

        #endregion

        /// <summary>
        /// To write with <value></value>
        /// </summary>
        public static void WriteAttributeInFile(StreamWriter w, string attributeString, object value)
        {
            // Writes in the same <tag>value</tag> shape the Read*Attribute helpers expect, one per
            // line.
            w.WriteLine("<" + attributeString + ">" + value.ToString() + "</" + attributeString + ">");
        }
    }
}
