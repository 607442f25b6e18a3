/*
 * Extension helpers for the designer's layout enums: they convert between side flags, corner
 * flags, 3D direction flags and an older side enum, rotate or mirror single values, and add,
 * remove or toggle flag sets. Most conversions split a flag set into single flags with ToList, map
 * each one through a per-value switch (GetLayoutCorners or GetLayoutSides), and merge the results
 * back with ToLayoutSidesEnum or ToLayoutCornersEnum. Going round the area, the sides run Back,
 * Right, Front, Left and the corners run TopLeft, TopRight, BottomRight, BottomLeft, and every
 * table here keeps that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Core
{
    public static class TransformExtensions
    {
        /// <summary>
        /// A missing layout counts as empty; otherwise the answer comes from the layout's own
        /// IsEmpty.
        /// </summary>
        public static bool IsNullOrEmpty(this TransformLayout? layout)
        {
            if (layout.HasValue == false)
                return true;

            return layout.Value.IsEmpty();
        }

        /// <summary>
        /// Explicit Sides win, even when Corners is also set. Sides are derived from Corners only
        /// when Sides is null, using the first side of each corner: Corners = TopRight gives Back.
        /// The result is null when both are null.
        /// </summary>
        public static LayoutSides? GetSides(this TransformLayout layout)
        {
            return layout.Sides == null && layout.Corners.HasValue ? layout.Corners.Value.GetLeftSides() : layout.Sides;
        }

        /// <summary>
        /// Mirrors GetSides, deriving from the start corner of each side: Sides = Back gives
        /// TopLeft. Deriving back and forth does not come back to the starting value (TopRight →
        /// Back → TopLeft).
        /// </summary>
        public static LayoutCorners? GetCorners(this TransformLayout layout)
        {
            return layout.Corners == null && layout.Sides.HasValue ? layout.Sides.Value.GetStartCorners() : layout.Corners;
        }

        /// <summary>
        /// Gets the index of the first item of a section of shelving which would contain a shelf on the corresponding side passed in.
        /// </summary>
        /// <param name="side">The Side</param>
        /// <returns>The Index</returns>
        /// <remarks>Bottom=0, Right=1, Top=2, Left=3</remarks>
        public static int GetItemIndex(this LayoutSides side) => side switch
            {
                LayoutSides.None => -1,
                LayoutSides.Back => 0,
                LayoutSides.Right => 1,
                LayoutSides.Front => 2,
                LayoutSides.Left => 3,
                _ => -1
            };

        /// <summary>
        /// Gives the (start, end) corners of one side; each side's end corner is the next side's
        /// start corner. A value with more than one flag set, such as Back|Right, matches no case
        /// and falls to (None, None).
        /// </summary>
        public static (LayoutCorners, LayoutCorners) GetLayoutCorners(this LayoutSides side) => side switch
            {
                LayoutSides.None => (LayoutCorners.None, LayoutCorners.None),
                LayoutSides.Back => (LayoutCorners.TopLeft, LayoutCorners.TopRight),
                LayoutSides.Right => (LayoutCorners.TopRight, LayoutCorners.BottomRight),
                LayoutSides.Front => (LayoutCorners.BottomRight, LayoutCorners.BottomLeft),
                LayoutSides.Left => (LayoutCorners.BottomLeft, LayoutCorners.TopLeft),
                _ => (LayoutCorners.None, LayoutCorners.None)
            };

        /// <summary>
        /// Maps each single side to its start corner and ORs the results together: Back|Right gives
        /// TopLeft|TopRight.
        /// </summary>
        public static LayoutCorners GetStartCorners(this LayoutSides sides)
        {
            if (sides == LayoutSides.None)
                return LayoutCorners.None;
            return ToLayoutCornersEnum(sides.ToList().Select(x => GetLayoutCorners(x).Item1));
        }

        /// <summary>
        /// Same as GetStartCorners but takes each side's end corner: Back|Right gives
        /// TopRight|BottomRight.
        /// </summary>
        public static LayoutCorners GetEndCorners(this LayoutSides sides)
        {
            if (sides == LayoutSides.None)
                return LayoutCorners.None;
            return ToLayoutCornersEnum(sides.ToList().Select(x => GetLayoutCorners(x).Item2));
        }

        /// <summary>
        /// Gives the two sides meeting at a corner, as (side ending there, side starting there);
        /// TopRight gives (Back, Right).
        /// </summary>
        public static (LayoutSides, LayoutSides) GetLayoutSides(this LayoutCorners corner) => corner switch
        {
            LayoutCorners.None => (LayoutSides.None, LayoutSides.None),
            LayoutCorners.TopLeft => (LayoutSides.Left, LayoutSides.Back),
            LayoutCorners.TopRight => (LayoutSides.Back, LayoutSides.Right),
            LayoutCorners.BottomRight => (LayoutSides.Right, LayoutSides.Front),
            LayoutCorners.BottomLeft => (LayoutSides.Front, LayoutSides.Left),
            _ => (LayoutSides.None, LayoutSides.None)
            };

        /// <summary>
        /// Takes the first side of each corner's pair and merges them: TopRight|BottomLeft gives
        /// Back|Front.
        /// </summary>
        public static LayoutSides GetLeftSides(this LayoutCorners corners)
        {
            return corners == LayoutCorners.None
                       ? LayoutSides.None
                       : ToLayoutSidesEnum(corners.ToList().Select(x => GetLayoutSides(x).Item1));
        }

        /// <summary>
        /// Takes the second side of each corner's pair: TopRight|BottomLeft gives Right|Left.
        /// </summary>
        public static LayoutSides GetRightSides(this LayoutCorners corners)
        {
            return corners == LayoutCorners.None
                       ? LayoutSides.None
                       : ToLayoutSidesEnum(corners.ToList().Select(x => GetLayoutSides(x).Item2));
        }

        /// <summary>
        /// Steps one side forward in the Back → Right → Front → Left cycle. Combined flags fall to
        /// None.
        /// </summary>
        public static LayoutSides RightSide(this LayoutSides side) => side switch
        {
            LayoutSides.None => LayoutSides.None,
            LayoutSides.Back => LayoutSides.Right,
            LayoutSides.Right => LayoutSides.Front,
            LayoutSides.Front => LayoutSides.Left,
            LayoutSides.Left => LayoutSides.Back,
            _ => LayoutSides.None
        };
            
        /// <summary>
        /// The inverse of RightSide, so LeftSide(RightSide(x)) == x for any single side.
        /// </summary>
        public static LayoutSides LeftSide(this LayoutSides side) => side switch
        {
            LayoutSides.None => LayoutSides.None,
            LayoutSides.Back => LayoutSides.Left,
            LayoutSides.Right => LayoutSides.Back,
            LayoutSides.Front => LayoutSides.Right,
            LayoutSides.Left => LayoutSides.Front,
            _ => LayoutSides.None    
            };
            
        /// <summary>
        /// Two steps round the cycle; combined flags fall to None.
        /// </summary>
        public static LayoutSides OppositeSide(this LayoutSides side) => side switch
        {
            LayoutSides.None => LayoutSides.None,
            LayoutSides.Back => LayoutSides.Front,
            LayoutSides.Right => LayoutSides.Left,
            LayoutSides.Front => LayoutSides.Back,
            LayoutSides.Left => LayoutSides.Right,
            _ => LayoutSides.None
        };

        public static string GetBayCornerLabel(this LayoutCorners corner) => corner switch
        {
                LayoutCorners.None => "All",
                LayoutCorners.TopLeft => "T/R",
                LayoutCorners.TopRight => "T/L",
                LayoutCorners.BottomRight => "B/L",
                LayoutCorners.BottomLeft => "B/R",
                _=>  string.Empty
        };

        #region Null Extensions
        /// <summary>
        /// The nullable overloads pass null through unchanged and otherwise delegate to the
        /// non-nullable version.
        /// </summary>
        public static LayoutSides? RightSide(this LayoutSides? side)
        {
            if (side.HasValue == false)
                return null;

            return side.Value.RightSide();
        }

        public static LayoutSides? LeftSide(this LayoutSides? side)
        {
            if (side.HasValue == false)
                return null;

            return side.Value.LeftSide();
        }

        public static LayoutSides? OppositeSide(this LayoutSides? side)
        {
            if (side.HasValue == false)
                return null;

            return side.Value.OppositeSide();
        }

        /// <summary>
        /// Merges a sequence of flags into one value, starting from None; an empty sequence gives
        /// None. Enum.HasFlag is true when every bit of x is already set, so repeats are skipped,
        /// and so is a zero-valued entry, since HasFlag(0) is always true.
        /// </summary>
        public static LayoutSides ToLayoutSidesEnum(this IEnumerable<LayoutSides> sideList)
        {
            LayoutSides temp = LayoutSides.None;

            foreach (var x in sideList)
                if (!temp.HasFlag(x))
                    temp = temp.AddFlag(x);

            return temp;
        }

        /// <summary>
        /// Same merge as ToLayoutSidesEnum, for corners.
        /// </summary>
        public static LayoutCorners ToLayoutCornersEnum(this IEnumerable<LayoutCorners> cornerList)
        {
            LayoutCorners temp = LayoutCorners.None;

            foreach (var x in cornerList)
                if (!temp.HasFlag(x))
                    temp = temp.AddFlag(x);

            return temp;
        }
        #endregion

        #region Position
        /// <summary>
        /// Swaps Start and End; Middle and Both map to themselves, and undefined values map to
        /// None.
        /// </summary>
        public static LayoutPosition OppositeSide(this LayoutPosition side) => side switch
        {
                LayoutPosition.None => LayoutPosition.None,
                LayoutPosition.Start => LayoutPosition.End,
                LayoutPosition.End => LayoutPosition.Start,
                LayoutPosition.Middle => LayoutPosition.Middle,
                LayoutPosition.Both => LayoutPosition.Both,
                _ => LayoutPosition.None
            };
        #endregion

        #region HorizontalAlignment
        public static HorizontalAlignment OppositeSide(this HorizontalAlignment side) => side switch 
            {
                HorizontalAlignment.None => HorizontalAlignment.None,
                HorizontalAlignment.Left => HorizontalAlignment.Right,
                HorizontalAlignment.Right => HorizontalAlignment.Left,
                HorizontalAlignment.Center => HorizontalAlignment.Center,
                _ =>  HorizontalAlignment.None        
            };

        #endregion

        #region Placement
        /// <summary>
        /// Swaps Start and End; Center and Both are unchanged.
        /// </summary>
        public static LayoutPlacement OppositeSide(this LayoutPlacement side) => side switch
            {
                LayoutPlacement.None => LayoutPlacement.None,
                LayoutPlacement.Start => LayoutPlacement.End,
                LayoutPlacement.End => LayoutPlacement.Start,
                LayoutPlacement.Center => LayoutPlacement.Center,
                LayoutPlacement.Both => LayoutPlacement.Both,
                _ => LayoutPlacement.None
            };

        /// <summary>
        /// Returns a fresh empty list for None, so callers can iterate without a null check;
        /// otherwise it lists the flags that GetFlags reports.
        /// </summary>
        public static List<LayoutSides> ToList(this LayoutSides sides)
        {
            if (sides == LayoutSides.None)
                return new List<LayoutSides>();

            return sides.GetFlags<LayoutSides>().ToList();
        }

        public static List<LayoutCorners> ToList(this LayoutCorners corners)
        {
            if (corners == LayoutCorners.None)
                return new List<LayoutCorners>();

            return corners.GetFlags<LayoutCorners>().ToList();
        }

        /// <summary>
        /// Splits sidesToAdd into its single flags before passing them to SetFlags, so a combined
        /// value such as Left|Right adds both sides.
        /// </summary>
        public static LayoutSides AddSides(this LayoutSides value, LayoutSides sidesToAdd)
        {
            return value.SetFlags(sidesToAdd.ToList(), true);
        }

        public static LayoutSides AddSides(this LayoutSides value, params LayoutSides[] sidesToAdd)
        {
            return value.SetFlags(sidesToAdd.ToList(), true);
        }

        public static LayoutSides RemoveSides(this LayoutSides value, params LayoutSides[] sidesToRemove)
        {
            return value.SetFlags(sidesToRemove.ToList(), false);
        }

        public static LayoutSides RemoveSides(this LayoutSides value, LayoutSides sidesToRemove)
        {
            return value.SetFlags(sidesToRemove.ToList(), false);
        }

        /// <summary>
        /// Goes through the arguments in order, so a side given twice is toggled back. HasFlag
        /// needs every bit of a combined argument: with value Back, toggling Back|Right finds it
        /// absent and sends the whole argument to AddFlag.
        /// </summary>
        public static LayoutSides ToggleSides(this LayoutSides value, params LayoutSides[] sidesToToggle)
        {
            foreach (var x in sidesToToggle)
            {
                if (value.HasFlag(x))
                    value = value.RemoveFlag(x);
                else
                    value = value.AddFlag(x);
            }

            return value;
        }

        /// <summary>
        /// A null value starts from the enum's zero value, and the result is never null.
        /// </summary>
        public static LayoutSides AddSides(this LayoutSides? value, LayoutSides sidesToAdd)
        {
            return value.GetValueOrDefault().AddSides(sidesToAdd);
        }

        public static LayoutSides RemoveSides(this LayoutSides? value, LayoutSides sidesToRemove)
        {
            return value.GetValueOrDefault().RemoveSides(sidesToRemove);
        }

        public static LayoutSides ToggleSides(this LayoutSides? value, params LayoutSides[] sidesToToggle)
        {
            return value.GetValueOrDefault().ToggleSides(sidesToToggle);
        }

        /// <summary>
        /// Null holds no side, so the answer is false. Because HasFlag is used, a combined
        /// sideToCheck is true only when all of its sides are present.
        /// </summary>
        public static bool ContainsSide(this LayoutSides? value, LayoutSides sideToCheck)
        {
            if (value.HasValue == false)
                return false;

            return value.Value.HasFlag(sideToCheck);
        }

        public static LayoutCorners AddCorners(this LayoutCorners value, LayoutCorners cornersToAdd)
        {
            return value.SetFlags(cornersToAdd.ToList(), true);
        }

        public static LayoutCorners RemoveCorners(this LayoutCorners value, LayoutCorners cornersToRemove)
        {
            return value.SetFlags(cornersToRemove.ToList(), false);
        }

        public static LayoutCorners ToggleCorners(this LayoutCorners value, params LayoutCorners[] cornersToToggle)
        {
            foreach (var x in cornersToToggle)
            {
                if (value.HasFlag(x))
                    value = value.RemoveFlag(x);
                else
                    value = value.AddFlag(x);
            }

            return value;
        }

        /// <summary>
        /// ORs a side pair into one flag value, for example GetLayoutSides(TopRight).ToBaySides()
        /// gives Back|Right.
        /// </summary>
        public static LayoutSides ToBaySides(this (LayoutSides, LayoutSides) tuple)
        {
            return tuple.Item1 | tuple.Item2;
        }


        #endregion


        #region HeadDirection
        /// <summary>
        /// Any value other than Start, End or Both, including None, falls to the default and maps
        /// to Start.
        /// </summary>
        public static HeadDirection OppositeDirection(this HeadDirection direction) => direction switch
        {
                HeadDirection.Start => HeadDirection.End,
                HeadDirection.End => HeadDirection.Start,
                HeadDirection.Both => HeadDirection.Both,
                _ => HeadDirection.Start
            };
        #endregion

        #region Directions3d
        /// <summary>
        /// Drops the Up and Down flags and casts each remaining flag numerically, so the horizontal
        /// Directions3d flags must have the same bit values as the matching LayoutSides. Example:
        /// Up|Left gives Left.
        /// </summary>
        public static LayoutSides ToLayoutSides(this Directions3d direction)
        {

            LayoutSides sides = LayoutSides.None;

            foreach (var x in direction.GetFlags<Directions3d>())
            {
                switch (x)
                {
                    case Directions3d.Up:
                    case Directions3d.Down: break;
                    default:
                        sides = sides.AddFlag((LayoutSides)x);
                        break;
                }
            }

            return sides;
        }

        /// <summary>
        /// Casts each side flag numerically into Directions3d, which relies on the same bit values
        /// as ToLayoutSides.
        /// </summary>
        public static Directions3d ToDirection3d(this LayoutSides side)
        {
            Directions3d direction = Directions3d.None;

            foreach (var x in side.GetFlags<LayoutSides>())
                direction = direction.AddFlag((Directions3d)x);

            return direction;
        }

        /// <summary>
        /// Only single directions are mirrored; None and combined flags give None.
        /// </summary>
        public static Directions3d Opposite(this Directions3d direction) => direction switch
        {
            Directions3d.Back => Directions3d.Front,
            Directions3d.Front => Directions3d.Back,
            Directions3d.Right => Directions3d.Left,
            Directions3d.Left => Directions3d.Right,
            Directions3d.Up => Directions3d.Down,
            Directions3d.Down => Directions3d.Up,
            _ => Directions3d.None
        };

        /// <summary>
        /// As with the other ToList overloads, None gives an empty list.
        /// </summary>
        public static List<Directions3d> ToList(this Directions3d directions)
        {
            if (directions == Directions3d.None)
                return new List<Directions3d>();

            return directions.GetFlags<Directions3d>().ToList();
        }
        #endregion

        #region LayoutSidesCorners

        /// <summary>
        /// Only LayoutPosition.Start picks a side's first corner; every other position (End,
        /// Middle, Both, None) picks the second. Right with End gives BottomRight.
        /// </summary>
        public static LayoutCorners ConvertToCorner(this LayoutSides side, LayoutPosition position) => side switch
        {
            LayoutSides.None => LayoutCorners.None,
            LayoutSides.Back => position == LayoutPosition.Start ? LayoutCorners.TopLeft : LayoutCorners.TopRight,
            LayoutSides.Right => position == LayoutPosition.Start ? LayoutCorners.TopRight : LayoutCorners.BottomRight,
            LayoutSides.Front => position == LayoutPosition.Start ? LayoutCorners.BottomRight : LayoutCorners.BottomLeft,
            LayoutSides.Left => position == LayoutPosition.Start ? LayoutCorners.BottomLeft : LayoutCorners.TopLeft,
            _ => LayoutCorners.None
        };

        /// <summary>
        /// True when the side is one of the two sides GetLayoutSides gives for the corner.
        /// </summary>
        public static bool HasSide(this LayoutCorners corner, LayoutSides side)
        {
            return corner.GetLayoutSides().ToList().Contains(side);
        }

        /// <summary>
        /// True when the corner is one of the side's two corners. A combined side resolves to
        /// (None, None), so it matches no real corner.
        /// </summary>
        public static bool HasCorner(this LayoutSides side, LayoutCorners corner)
        {
            return side.GetLayoutCorners().ToList().Contains(corner);
        }

        /// <summary>
        /// Gets the location of the corner on the side of the area - start or end (z or x = 0). returns LayoutPosition.None if it doesn't contain the side or corner passed in
        /// </summary>
        public static LayoutPosition GetCornerPosition(this LayoutSides side, LayoutCorners corner)
        {
            // A corner the side does not touch gives None before any start or end test.
            if (side.HasCorner(corner) == false)
                return LayoutPosition.None;

            // For a single side GetStartCorners is that side's start corner. Example: Right with
            // BottomRight is not the start corner (TopRight), so the result is End.
            if (side.GetStartCorners() == corner)
                return LayoutPosition.Start;

            return LayoutPosition.End;
        }

        /// <summary>
        /// Turns the target side and position into a corner and checks whether side touches it.
        /// Back, Left, End gives TopLeft, which Back has, so the result is true.
        /// </summary>
        public static bool HasCorner(this LayoutSides side, LayoutSides targetSide, LayoutPosition position) => side.HasCorner(ConvertToCorner(targetSide, position));

        #endregion

        #region OLD
        /// <summary>
        /// Numeric cast, so the eSide bit values must line up with LayoutSides.
        /// </summary>
        public static eSide ToOldEnum(this LayoutSides side)
        {
            return (eSide)side;
        }

        public static eSide? ToOldEnum(this LayoutSides? side)
        {
            if (side.HasValue == false)
                return null;

            return (eSide)side.GetValueOrDefault();
        }

        /// <summary>
        /// None gives an empty string; otherwise each flag's ToString text is joined with
        /// semicolons.
        /// </summary>
        public static string ToListString(this eSide side)
        {
            if (side == eSide.None)
                return "";

            return string.Join(";", side.GetFlags<eSide>());
        }

        public static string[] ToStringArray(this eSide side)
        {
            // Splits whatever Enum.ToString returns at commas and trims the space after each
            // comma; None is not special-cased here.
            return side.ToString().Split(',').Select(x => x.Trim()).ToArray();
        }
        #endregion
    }
}
