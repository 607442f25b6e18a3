/*
 * Helpers for the designer's side, corner, direction and alignment enums, plus serialization and
 * point conversion. Side arithmetic rests on NextSide and PrevSide, which walk the cycle Front,
 * Left, Back, Right. Corners and content alignments are named by joining two adjacent sides with
 * an underscore, and conversions build or split those names and parse them with EnumParse. String
 * inputs accept Top and Bottom in place of Front and Back. The XML, DataContract and JSON helpers
 * turn objects into strings and back, and the Geo3D region maps between ScafPoint and Geo3D.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Ixrodor.Designer.LegacyData.Utils
{
    public static class xExtensions
    {
        #region eUsedSides Extentions
        /// <summary>
        /// Start and End swap, and Both and None swap, while Middle maps to itself; any unlisted
        /// value falls back to None.
        /// </summary>
        public static eUsedSide ToOpposite(this eUsedSide side)
        {
            switch (side)
            {
                case eUsedSide.Start:
                    return eUsedSide.End;
                case eUsedSide.End:
                    return eUsedSide.Start;
                case eUsedSide.Both:
                    return eUsedSide.None;
                case eUsedSide.None:
                    return eUsedSide.Both;
                case eUsedSide.Middle:
                    return eUsedSide.Middle;
                default:
                    return eUsedSide.None;
            }
        }

        #endregion

        #region eDirection Extentions

        /// <summary>
        /// Any value other than the two named directions maps to Parallel.
        /// </summary>
        public static eDirection ToOpposite(this eDirection direction)
        {
            switch (direction)
            {
                case eDirection.Perpendicular:
                    return eDirection.Parallel;

                case eDirection.Parallel:
                    return eDirection.Perpendicular;
                default:
                    return eDirection.Parallel;
            }
        }

        #endregion

        #region eDiagonalDirection Extentions

        /// <summary>
        /// Alternate has no opposite and is returned unchanged; unlisted values fall back to
        /// Forward.
        /// </summary>
        public static eDiagonalDirection ToOpposite(this eDiagonalDirection direction)
        {
            switch (direction)
            {
                case eDiagonalDirection.Forward:
                    return eDiagonalDirection.Backward;

                case eDiagonalDirection.Backward:
                    return eDiagonalDirection.Forward;

                case eDiagonalDirection.Alternate:
                    return eDiagonalDirection.Alternate;
                default:
                    return eDiagonalDirection.Forward;
            }
        }

        #endregion

        #region eSides Transition

        /// <summary>
        /// Mirrors a single side; None and combined values hit the default and come back unchanged.
        /// </summary>
        public static eSide OppositeSide(this eSide side)
        {
            switch (side)
            {
                case eSide.Front: return eSide.Back;
                case eSide.Back: return eSide.Front;

                case eSide.Left: return eSide.Right;
                case eSide.Right: return eSide.Left;
                default:
                    return side;
            }
        }

        /// <summary>
        /// Steps one place along Front, Left, Back, Right and wraps, so four calls return the start
        /// side; combined or None values come back unchanged.
        /// </summary>
        public static eSide NextSide(this eSide side)
        {
            switch (side)
            {
                case eSide.Front: return eSide.Left;
                case eSide.Back: return eSide.Right;

                case eSide.Left: return eSide.Back;
                case eSide.Right: return eSide.Front;
                default:
                    return side;
            }
        }

        /// <summary>
        /// Inverse of NextSide, walking Front, Right, Back, Left, so PrevSide(NextSide(x)) is x for
        /// each single side.
        /// </summary>
        public static eSide PrevSide(this eSide side)
        {
            switch (side)
            {
                case eSide.Front: return eSide.Right;
                case eSide.Back: return eSide.Left;

                case eSide.Left: return eSide.Front;
                case eSide.Right: return eSide.Back;
                default:
                    return side;
            }
        }

        /// <summary>
        /// Joins the flag names with semicolons, for example Front and Left give "Front;Left"; None
        /// gives an empty string.
        /// </summary>
        public static string ToListString(this eSide side)
        {
            return side == eSide.None
                ? ""
                : string.Join(";", side.GetFlags<eSide>());
        }

        /// <summary>
        /// Splits the enum's text on commas and trims each part, so a combined value printed as a
        /// comma list yields one name per entry.
        /// </summary>
        public static string[] ToStringArray(this eSide side)
        {
            return (from x in side.ToString().Split(',') select x.Trim()).ToArray();
        }
        public static List<eSide> ToEnumList(this eSide side)
        {
            // The test (x & (x - 1)) == 0 keeps only values with at most one bit set, so combined
            // members returned by GetFlags are dropped and only single sides remain.
            return side.GetFlags().Cast<eSide>().Where(x => (x & (x - 1)) == 0).Distinct().ToList();
        }

        /// <summary>
        /// Returns the first single side, or default(eSide) when the list is empty.
        /// </summary>
        public static eSide Single(this eSide side)
        {
            return side.ToEnumList().FirstOrDefault();
        }

        public static string ToAppListString(this eSide side)
        {
            // Renames Front to Top and Back to Bottom in the semicolon list, so Front and Left
            // give "Top;Left".
            return side.ToListString().Replace("Front", "Top").Replace("Back", "Bottom");
        }

        public static string ToLabelsString(this eSide side)
        {
            // The full bay side set gets the short label "All" before any per-side labels are
            // built.
            if (side == Old_Defaults.AllBaySides) return "All";
            return side == eSide.None
                ? string.Empty
                : side.ToAppListString().Split(';').Select(x => x.Left(1)).ToList().ToStringList(',');
        }

        /// <summary>
        /// Builds comma-joined corner labels for each single side, with the same "All" and
        /// empty-string cases as ToLabelsString.
        /// </summary>
        public static string ToCornerLabelsString(this eSide side)
        {
            if (side == Old_Defaults.AllBaySides) return "All";
            return side == eSide.None
                ? string.Empty
                : string.Join(",",
                    side.ToEnumList().Select((eSide x) => { return x.ToCornerLabel(); }).ToArray());
        }

        public static string ToAppLabel(this eSide side)
        {
            switch (side)
            {
                case eSide.Front: return "T";
                case eSide.Back: return "B";

                case eSide.Left: return "L";
                case eSide.Right: return "R";
                // None is labelled "All" here, and FromAppLabel turns "All" back into None through
                // its default branch.
                case eSide.None: return "All";
                default:
                    return "";
            }
        }

        public static string ToCornerLabel(this eSide side)
        {
            switch (side)
            {
                case eSide.Front: return "T/R";
                case eSide.Back: return "B/L";

                case eSide.Left: return "T/L";
                case eSide.Right: return "B/R";
                case eSide.None: return "All";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Inverse of ToAppLabel for the four single sides; any other text, including "All" and
        /// lower-case letters, gives None.
        /// </summary>
        public static eSide FromAppLabel(string lbl)
        {
            switch (lbl)
            {
                case "T": return eSide.Front;
                case "B": return eSide.Back;

                case "L": return eSide.Left;
                case "R": return eSide.Right;
                default:
                    return eSide.None;
            }
        }

        /// <summary>
        /// Splits sidesToAdd into single sides first, so a combined value adds each of its bits one
        /// at a time.
        /// </summary>
        public static eSide AddSides(this eSide side, eSide sidesToAdd)
        {
            foreach (eSide ee in sidesToAdd.ToEnumList())
            {
                side = side.AddFlag(ee);
            }
            return side;
        }

        /// <summary>
        /// Adds each array element as given, without splitting combined values.
        /// </summary>
        public static eSide AddSides(this eSide side, params eSide[] sidesToAdd)
        {
            foreach (eSide ee in sidesToAdd)
            {
                side = side.AddFlag(ee);
            }
            return side;
        }

        /// <summary>
        /// Strings go through StringToEnumArray, so "Top;Left" and "Front,Left" add the same sides.
        /// </summary>
        public static eSide AddSides(this eSide side, params string[] sides)
        {
            return side.AddSides(StringToEnumArray(sides));
        }

        public static eSide RemoveSides(this eSide side, params eSide[] sidesToDel)
        {
            foreach (eSide ee in sidesToDel)
            {
                side = side.RemoveFlag(ee);
            }
            return side;
        }

        /// <summary>
        /// Like the eSide overload of AddSides, splits the value into single sides before removing
        /// them.
        /// </summary>
        public static eSide RemoveSides(this eSide side, eSide sidesToDel)
        {
            foreach (eSide ee in sidesToDel.ToEnumList())
            {
                side = side.RemoveFlag(ee);
            }
            return side;
        }

        public static eSide RemoveSides(this eSide side, params string[] sides)
        {
            return side.RemoveSides(StringToEnumArray(sides));
        }

        /// <summary>
        /// Rewrites the passed array in place, replacing Top and Bottom with Front and Back, so a
        /// caller's own array sees the new text afterwards.
        /// </summary>
        private static eSide[] StringToEnumArray(params string[] sides)
        {
            for (int i = 0; i < sides.Length; i++)
            {
                sides[i] = sides[i].Replace("Top", "Front").Replace("Bottom", "Back");
            }
            // A single string may hold a list: it is split on ';' when one is present, otherwise
            // on ','. For example "Top;Left" becomes Front and Left; several strings are each
            // parsed as one name.
            if (sides.Count() == 1)
            {
                if (sides[0].Contains(';'))
                    return sides[0].Split(';').Select(x => x.EnumParse<eSide>(false)).ToArray();
                else
                    return sides[0].Split(',').Select(x => x.EnumParse<eSide>(false)).ToArray();
            }
            else
            {
                return sides.Select(x => x.EnumParse<eSide>(false)).ToArray();
            }

        }

        /// <summary>
        /// Parses the strings and combines them from None, using SetSides for the single and
        /// multiple cases.
        /// </summary>
        public static eSide StringToEnum(params string[] sides)
        {
            return eSide.None.SetSides(StringToEnumArray(sides));
        }

        public static eSide SideArrayToEnum(this eSide[] sides)
        {
            return eSide.None.SetSides(sides);
        }

        public static eSide ToEnum(this IEnumerable<eSide> sides)
        {
            return SideArrayToEnum(sides.ToArray());
        }
        /// <summary>
        /// SetSides replaces rather than merges: with exactly one side that side is returned and
        /// the receiver is ignored; otherwise the result starts from None and every given side is
        /// added.
        /// </summary>
        public static eSide SetSides(this eSide side, params eSide[] sidesToAdd)
        {
            if (sidesToAdd.Count() == 1)
            {
                return sidesToAdd[0];
            }
            else
            {
                side = eSide.None;
                return side.AddSides(sidesToAdd);
            }
        }

        public static eSide SetSides(this eSide side, params string[] sides)
        {
            return side.SetSides(StringToEnumArray(sides));
        }

        /// <summary>
        /// check chooses between adding and removing the given sides, which suits a checkbox-style
        /// toggle of a fixed set.
        /// </summary>
        public static eSide SetSides(this eSide side, bool check, params eSide[] sidesToChange)
        {
            if (check)
                return side.AddSides(sidesToChange);
            else
                return side.RemoveSides(sidesToChange);
        }

        public static eSide SetSides(this eSide side, bool check, params string[] sides)
        {
            return side.SetSides(check, StringToEnumArray(sides));
        }

        /// <summary>
        /// Each element is flipped on its own; a combined element counts as present only when all
        /// its bits are set (HasFlag), and is then removed, otherwise all its bits are added.
        /// </summary>
        public static eSide ToggleSides(this eSide side, params eSide[] sidesToToggle)
        {
            foreach (eSide ee in sidesToToggle)
            {
                if (side.HasFlag(ee))
                    side = side.RemoveSides(ee);
                else
                    side = side.AddSides(ee);
            }
            return side;
        }

        public static eSide ToggleSides(this eSide side, params string[] sides)
        {
            return side.ToggleSides(StringToEnumArray(sides));
        }
        /// <summary>
        /// Enum.HasFlag returns true for a zero argument, so checking eSide.None is always true
        /// here, unlike the eContentAlignment overload.
        /// </summary>
        public static bool HasSide(this eSide side, eSide sideToCheck)
        {
            return side.HasFlag(sideToCheck);
        }
        public static bool HasSide(this eSide side, string sideToCheck)
        {
            return side.HasSide(sideToCheck.EnumParse<eSide>(false));
        }

        /// <summary>
        /// Returns true for an empty array, and false as soon as one side is missing.
        /// </summary>
        public static bool HasSides(this eSide side, eSide[] sides)
        {
            bool res = true;
            foreach (eSide ee in sides)
            {
                if (!HasSide(side, ee))
                {
                    res = false;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns false for an empty array and true on the first side found.
        /// </summary>
        public static bool HasAnyOfSides(this eSide side, params eSide[] sides)
        {
            foreach (eSide ee in sides)
            {
                if (HasSide(side, ee))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a used-side choice onto bay sides: Start keeps the side, End moves to the next
        /// side, and Both joins them, for example Front with Both gives Front and Left. Middle and
        /// unlisted values give None.
        /// </summary>
        public static eSide UsedSidesToBaySides(eSide side, eUsedSide usedSides)
        {
            switch (usedSides)
            {
                case eUsedSide.None: return eSide.None;
                case eUsedSide.Start: return side;
                case eUsedSide.End: return side.NextSide();
                case eUsedSide.Both: return side | side.NextSide();
                default:
                    return eSide.None;
            }
        }

        /// <summary>
        /// Collects each side from Old_Defaults.AllBaySidesArray whose name appears in the corner's
        /// text, so Front_Right gives Front and Right.
        /// </summary>
        public static eSide ToSides(this eCorner corners)
        {
            eSide sides = eSide.None;
            string s = corners.ToString();
            foreach (eSide ee in Old_Defaults.AllBaySidesArray)
            {
                if (s.Contains(ee.ToString()))
                {
                    sides = sides.AddSides(ee);
                }
            }

            return sides;
        }

        /// <summary>
        /// Each single side is paired with its previous side to name a corner: Front gives
        /// Front_Right, Left gives Left_Front, Back gives Back_Left, Right gives Right_Back; the
        /// results are OR-ed together.
        /// </summary>
        public static eCorner ToCorners(this eSide sides)
        {
            eCorner res = eCorner.None;
            if (sides == eSide.None)
                return res;
            foreach (eSide ee in sides.ToEnumList())
            {
                string s = String.Format("{0}_{1}", ee, ee.PrevSide());

                res |= s.EnumParse<eCorner>(false);
            }
            return res;
        }

        /// <summary>
        /// Only adjacent sides form a corner; opposite or equal sides return None.
        /// </summary>
        public static eCorner SidesToCorner(eSide side1, eSide side2)
        {
            eCorner res = eCorner.None;
            if (side2 != side1.NextSide() && side1 != side2.NextSide())
                return res;

            string cor;
            // Orders the pair so the first name is the next side of the second, matching
            // ToCorners: Right with Front and Front with Right both give "Front_Right".
            if (side1 == side2.NextSide())
            {
                cor = String.Format("{0}_{1}", side1, side2);
            }
            else
            {
                cor = String.Format("{0}_{1}", side2, side1);
            }
            res = cor.EnumParse<eCorner>(false);
            return res;
        }

        /// <summary>
        /// Indexes 1 to 4 follow the order of the BaySides list, Back, Right, Front, Left; anything
        /// else gives 0.
        /// </summary>
        public static int ToCornerIndex(this eSide side)
        {
            switch (side)
            {
                case eSide.Back: return 1;
                case eSide.Right: return 2;
                case eSide.Front: return 3;
                case eSide.Left: return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Uses the corner's start side from CornerToSideStart, so Right_Back gives 2 and None
        /// gives 0.
        /// </summary>
        public static int ToCornerIndex(this eCorner corner)
        {
            switch (CornerToSideStart(corner))
            {
                case eSide.Back: return 1;
                case eSide.Right: return 2;
                case eSide.Front: return 3;
                case eSide.Left: return 4;
                default:
                    return 0;
            }
        }

        public static string[] ToStringArray(this eCorner corners)
        {
            return (from x in corners.ToString().Split(',') select x.Trim()).ToArray();
        }
        /// <summary>
        /// Parses each comma-separated name back into a corner, so a combined corner value becomes
        /// a list of its named members.
        /// </summary>
        public static List<eCorner> ToEnumList(this eCorner corners)
        {
            return (from x in corners.ToStringArray() select x.EnumParse<eCorner>(false)).ToList();
        }
        /// <summary>
        /// True only when Front, Left, Back and Right are all present, whatever else is set.
        /// </summary>
        public static bool HasAllSides(this eSide side)
        {
            return side.HasSide(eSide.Front) && side.HasSide(eSide.Left) && side.HasSide(eSide.Back) && side.HasSide(eSide.Right);
        }
        #endregion

        #region ToOpposite

        /// <summary>
        /// Unlike ToOpposite on the same enum, Alternate falls into the default branch here and
        /// becomes Forward.
        /// </summary>
        public static eDiagonalDirection OppositeDirection(this eDiagonalDirection direction)
        {
            switch (direction)
            {
                case eDiagonalDirection.Forward:
                    return eDiagonalDirection.Backward;

                case eDiagonalDirection.Backward:
                    return eDiagonalDirection.Forward;
                default:
                    return eDiagonalDirection.Forward;
            }
        }
        #endregion


        #region alignment extentions

        /// <summary>
        /// Public and mutable: the order Back, Right, Front, Left matches the indexes 1 to 4
        /// returned by ToCornerIndex.
        /// </summary>
        public static List<eSide> BaySides = new List<eSide>() { eSide.Back, eSide.Right, eSide.Front, eSide.Left };

        /// <summary>
        /// Returns the first side in each corner's name, the inverse of the pairing done by
        /// ToCorners.
        /// </summary>
        public static eSide CornerToSideStart(eCorner corner)
        {
            switch (corner)
            {
                case eCorner.None: return eSide.None;
                case eCorner.Front_Right: return eSide.Front;
                case eCorner.Left_Front: return eSide.Left;
                case eCorner.Back_Left: return eSide.Back;
                case eCorner.Right_Back: return eSide.Right;
                default:
                    return eSide.None;
            }
        }

        /// <summary>
        /// A single side, or two equal sides, is cast straight to eContentAlignment, which keeps
        /// its numeric value, so the alignment member with that value is taken.
        /// </summary>
        public static eContentAlignment ToContentAlignment(eSide side1, eSide side2)
        {
            if (side1 == eSide.None && side2 == eSide.None)
                return eContentAlignment.None;
            if (side1 == eSide.None && side2 != eSide.None)
                return (eContentAlignment)side2;
            if (side1 != eSide.None && side2 == eSide.None)
                return (eContentAlignment)side1;
            if (side1 == side2)
                return (eContentAlignment)side1;

            // Swaps the pair when side2 follows side1 so the name reads next side first, for
            // example Front and Left become "Left_Front", the same order used for corners.
            if (side1.NextSide() == side2)
            {
                var sd = side1;
                side1 = side2;
                side2 = sd;
            }

            return string.Format("{0}_{1}", side1, side2).EnumParse<eContentAlignment>(false);
        }

        /// <summary>
        /// Takes the first and last single sides, so any middle sides of a three-side value are
        /// ignored; baySide needs at least one side, because First throws on an empty list.
        /// </summary>
        public static eContentAlignment ToContentAlignment(this eSide baySide)
        {
            var s = baySide.ToEnumList();
            return ToContentAlignment(s.First(), s.Count > 1 ? s.Last() : eSide.None);
        }

        /// <summary>
        /// Start pairs the side with its previous side and End with its next side. For example
        /// Front with Start gives Front_Right, Front with End gives Left_Front, and Middle gives
        /// the plain side.
        /// </summary>
        public static eContentAlignment ConvertToContentAlignment(this eSide baySide, eUsedSide sideAlignment)
        {
            if (baySide == eSide.None)
                return eContentAlignment.None;

            switch (sideAlignment)
            {
                case eUsedSide.Start:
                    return ToContentAlignment(baySide, baySide.PrevSide());

                case eUsedSide.End:
                    return ToContentAlignment(baySide.NextSide(), baySide);

                case eUsedSide.Middle:
                    return (eContentAlignment)baySide;

            }
            // Both, None and any other choice give no alignment.
            return eContentAlignment.None;
        }

        /// <summary>
        /// Rotates clockwise by moving each side to its previous side, for example Front_Right
        /// becomes Right_Back; ToContentAlignment restores the name order whatever order the sides
        /// arrive in.
        /// </summary>
        public static eContentAlignment RotateCW(
            this eContentAlignment alignment)
        {
            if (alignment == eContentAlignment.None)
                return eContentAlignment.None;

            var s = alignment.ToBaySides().ToEnumList().Select(x => x.PrevSide());
            return ToContentAlignment(s.First(), s.Count() > 1 ? s.Last() : eSide.None);
        }

        /// <summary>
        /// Counter-clockwise counterpart of RotateCW using NextSide, so Front becomes Left.
        /// </summary>
        public static eContentAlignment RotateCCW(
            this eContentAlignment alignment)
        {
            if (alignment == eContentAlignment.None)
                return eContentAlignment.None;

            var s = alignment.ToBaySides().ToEnumList().Select(x => x.NextSide());
            return ToContentAlignment(s.First(), s.Count() > 1 ? s.Last() : eSide.None);
        }

        /// <summary>
        /// Splits the alignment name on '_' and ORs the parsed sides, so Front_Right gives Front
        /// and Right and a plain Front gives Front.
        /// </summary>
        public static eSide ToBaySides(this eContentAlignment alignment)
        {
            if (alignment == eContentAlignment.None)
                return eSide.None;

            return alignment.ToString().Split('_').Select(x => x.EnumParse<eSide>(false)).ToArray().ToEnum();
        }

        /// <summary>
        /// Returns the first side in the name, for example Left_Front gives Left.
        /// </summary>
        public static eSide ToStartBaySide(this eContentAlignment alignment)
        {
            if (alignment == eContentAlignment.None)
                return eSide.None;

            return alignment.ToString().Split('_').Select(x => x.EnumParse<eSide>(false)).First();
        }

        public static bool HasSide(this eContentAlignment alignment, eSide side)
        {
            // None is treated as never contained, unlike eSide.HasSide, which would report true
            // for it.
            if (side == eSide.None)
                return false;
            return alignment.ToBaySides().HasSide(side);
        }

        /// <summary>
        /// Mirrors every side of the alignment; with no fixed side, Front_Right becomes Back_Left.
        /// </summary>
        public static eContentAlignment ToOpposite(this eContentAlignment alignment,
            eSide fixedSide = eSide.None)
        {
            var s = alignment.ToBaySides().ToEnumList().Select(x => x.OppositeSide());
            if (fixedSide == eSide.None)
                return ToContentAlignment(s.First(), s.Count() > 1 ? s.Last() : eSide.None);
            // With a fixed side, that side is kept and paired with the mirror of the other
            // original side. For Front_Right with Front fixed, Right mirrors to Left and the
            // result is Left_Front; a one-side alignment gives the fixed side alone.
            return ToContentAlignment(fixedSide, s.Count() > 1 ? s.FirstOrDefault(x => x.OppositeSide() != fixedSide) : eSide.None);
        }

        /// <summary>
        /// Keeps each bay side present in every list entry; for an empty list All is true for every
        /// side, so every side of AllBaySidesArray is returned.
        /// </summary>
        public static eSide GetCommonSides(List<eSide> sideList)
        {
            eSide commonSides = eSide.None;
            foreach (var side in Old_Defaults.AllBaySidesArray)
            {
                if (sideList.All(x => x.HasSide(side)))
                {
                    commonSides = commonSides.AddSides(side);
                }
            }
            return commonSides;
        }

        #endregion

        #region Serialization

        #region XmlSerialization
        public static string XmlSerialize<T>(T obj, bool omitDeclaration = false)
            where T : class
        {
            // A null object gives null instead of an empty document.
            if (obj == null) return null;
            var ser = new XmlSerializer(typeof(T));
            var settings = new XmlWriterSettings();
            settings.Encoding = new UnicodeEncoding(false, false);
            settings.Indent = false;
            settings.OmitXmlDeclaration = omitDeclaration;
            using (var textWriter = new StringWriter())
            {
                // The inner using disposes the XmlWriter, which flushes it before the text is
                // read; reading inside this block could return incomplete XML.
                using (var xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    ser.Serialize(xmlWriter, obj);
                }
                return textWriter.ToString();
            }
        }

        public static T XmlDeserialize<T>(string xmlString)
             where T : class
        {
            // Null or empty input gives null (default of a class type) without calling the
            // serializer.
            if (string.IsNullOrEmpty(xmlString)) return default(T);
            var ser = new XmlSerializer(typeof(T));
            var settings = new XmlReaderSettings();
            // No settings need modifying here

            using (var textReader = new StringReader(xmlString))
            {
                using (var xmlReader = XmlReader.Create(textReader, settings))
                {
                    return (T)ser.Deserialize(xmlReader);

                }
            }
        }
        #endregion

        #region DataContractSerialization

        /// <summary>
        /// WriteObject writes UTF-8 to the stream, so the bytes are decoded as UTF-8 to get the XML
        /// text.
        /// </summary>
        public static string DCSerialize<T>(T obj)
            where T : class
        {
            string res = null;
            var ser = new DataContractSerializer(typeof(T));
            using (var memoryStream = new System.IO.MemoryStream())
            {
                ser.WriteObject(memoryStream, obj);
                memoryStream.Position = 0;
                res = new UTF8Encoding().GetString(memoryStream.ToArray());
            }
            return res;
        }

        /// <summary>
        /// The string is encoded back to UTF-8 bytes to match DCSerialize; xmlString must not be
        /// null, since GetBytes throws on null.
        /// </summary>
        public static T DCDeserialize<T>(this string xmlString)
            where T : class
        {
            var ser = new DataContractSerializer(typeof(T));
            using (var memoryStream = new System.IO.MemoryStream(
                new UTF8Encoding().GetBytes(xmlString)))
            {
                return (T)ser.ReadObject(memoryStream);
            }
        }

        /// <summary>
        /// Same as the generic overload but for a type known only at run time; callers cast the
        /// returned object.
        /// </summary>
        public static object DCDeserialize(this Type type, string xmlString)
        {
            var ser = new DataContractSerializer(type);
            using (var memoryStream = new System.IO.MemoryStream(
                new UTF8Encoding().GetBytes(xmlString)))
            {
                return ser.ReadObject(memoryStream);
            }
        }
        #endregion
        #region JsonSerialization

        /// <summary>
        /// Null properties are left out, enums are written by name unless enumAsString is false,
        /// and output is compact unless indented is set.
        /// </summary>
        public static string JsonSerialize<T>(this T obj, bool enumAsString = true, bool indented = false)
            where T : class
        {
            if (obj == null) return null;

            var js = new JsonSerializerSettings();
            js.NullValueHandling = NullValueHandling.Ignore;
            if (indented)
                js.Formatting = Newtonsoft.Json.Formatting.Indented;
            if (enumAsString)
                js.Converters.Add(new StringEnumConverter());
            return JsonConvert.SerializeObject(obj, js);

        }

        public static T JsonDeserialize<T>(this string json)
             where T : class
        {
            if (json.IsNullOrEmpty()) return default(T);
            var settings = new JsonSerializerSettings();
            // The string enum converter lets enum values written by name, as JsonSerialize does by
            // default, be read back.
            settings.Converters.Add(new StringEnumConverter());

            return JsonConvert.DeserializeObject<T>(json, settings);

        }

        /// <summary>
        /// Non-generic form for a run-time type; uses default settings and returns null for null or
        /// empty text.
        /// </summary>
        public static object JsonDeserialize(this Type type, string json)
        {
            if (json.IsNullOrEmpty()) return null;
            var settings = new JsonSerializerSettings();

            return JsonConvert.DeserializeObject(json, type, settings);

        }
        #endregion

        #endregion

        #region Geo3D
        /// <summary>
        /// A null point gives null through the ?. operator instead of throwing.
        /// </summary>
        public static ValueSet3<double>? AsValueSet3D(this ScafPoint point)
        {
            return point?.AsValueSet3D();
        }

        public static Vector3? AsVector3(this ScafPoint point)
        {
            return point?.AsVector3();
        }

        public static ValueSet3<double>? AsValueSet3D(this Geo3D point)
        {
            return point?.AsValueSet3D();
        }

        public static Vector3? AsVector3(this Geo3D point)
        {
            return point?.AsVector3();
        }

        /// <summary>
        /// Missing coordinates become 0; p itself is not null-checked, so a null Geo3D throws here.
        /// </summary>
        public static ScafPoint ToScafPoint(this Geo3D p)
        {
            return new ScafPoint(p.x ?? 0, p.y ?? 0, p.z ?? 0);
        }
        /// <summary>
        /// Null maps to null, matching the null handling of the As methods above.
        /// </summary>
        public static Geo3D ToGeo3D(this ScafPoint point)
        {
            if (point == null) return null;
            return new Geo3D(point.X, point.Y, point.Z);
        }
        #endregion

        #region Random HELPERS

        /// <summary>
        /// Treats a missing options object the same as one whose IsEmpty returns true.
        /// </summary>
        public static bool IsNullOrEmpty(this BaseOptions option)
        {
            return option == null || option.IsEmpty();
        } 

        public static bool IsNullOrEmpty(this Guid? id)
        {
            // Both null and Guid.Empty count as an unset id.
            return id == null || id == Guid.Empty;
        }

        public static string ToStringList(this IEnumerable<string> list, char separator)
        {
            // Joins with a single char separator, so ["T","L"] with ',' gives "T,L".
            return string.Join(separator, list);
        }

        /// <summary>
        /// Only JsonReaderException is turned into false; any other exception from parsing
        /// propagates to the caller.
        /// </summary>
        public static bool IsValidJson(this string json)
        {
            try
            {
                Newtonsoft.Json.Linq.JToken.Parse(json);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
        #endregion
    }
}
