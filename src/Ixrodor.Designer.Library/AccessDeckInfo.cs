/*
 * Gathers a bay level's deck and inside-ladder-opening geometry and decides whether a mid-transom
 * material can frame the opening. The level constructor copies sides, lengths, angles and plank
 * type from the BayLevel, clamps the opening to the deck and swaps its dimensions when the ladder
 * sits on a runner side. It then runs CanUseMidTransom for bearer-length, transverse or
 * deck-to-deck access. That check picks MidTransom from MaterialLookup and reports warnings or
 * errors through Notifications, and UseMidTransom is true only when the check passed and a
 * material was chosen.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using System;
using System.Linq;

namespace Ixrodor.Designer.Library
{
    public class AccessDeckInfo : IDisposable
    {
        /// <summary>
        /// Holds the check's outcome; callers read it only through UseMidTransom, which also
        /// requires a chosen MidTransom.
        /// </summary>
        bool _UseMidTransom;
        MaterialList _materialLookup;
        ResultNotifications _notifications;

        /// <summary>
        /// Leaves every value at its default, so UseMidTransom stays false.
        /// </summary>
        public AccessDeckInfo()
        {
        }

        public AccessDeckInfo(BayLevel level)
        {
            BearerSide = level.GetBearerSide();
            RunnerSide = level.GetRunnerSide();
            PlacementLine = level.GetPlankPlacementLine();
            RunnerLength = level.GetRunnerLength();
            BearerLength = level.GetBearerLength();
            RunnerAngle = level.ParentBay.GetSideAngle(RunnerSide);
            BearerAngle = level.ParentBay.GetSideAngle(BearerSide);
            LadderPlacementSide = level.GetInsideAccessPlacementSide().GetValueOrDefault();
            PlankType = level.PlankType;
            if (level.HasInsideLadderAccess())
            {
                LadderBaySide = level.GetInsideLadderBaySide().GetValueOrDefault();
                LadderAccessLayout = level.GetInsideAccessLayout();
                InsideLadderAccessType = level.InsideAccessType;
                // Clamps the opening to the deck: an InsideAccessLength of 800 on a 700 runner
                // gives 700.
                OpeningLength = MathLib.Min(level.InsideAccessLength, RunnerLength);
                OpeningWidth = MathLib.Min(level.InsideAccessWidth, BearerLength);
                IsLadderParallelToRunners = level.GetRunnerSides().Contains(LadderBaySide);

                // The swap comes after clamping, so OpeningLength is then bounded by BearerLength
                // and OpeningWidth by RunnerLength.
                if (IsLadderParallelToRunners)
                {
                    double swap = OpeningLength;
                    OpeningLength = OpeningWidth;
                    OpeningWidth = swap;
                }

                // Any one of the three flags is enough to attempt a mid-transom.
                _UseMidTransom = InsideLadderAccessType.HasFlag(InsideLadderAccessTypes.BearerLengthPlank)
                    || InsideLadderAccessType.HasFlag(InsideLadderAccessTypes.TransversePlank)
                    || InsideLadderAccessType.HasFlag(InsideLadderAccessTypes.DeckToDeck);

                // CanUseMidTransom reads OpeningWidth, BearerLength, RunnerLength and
                // IsLadderParallelToRunners, so they must be assigned above this call; it also
                // sets MidTransom and HasFullSizePlanks.
                if (_UseMidTransom)
                    _UseMidTransom = CanUseMidTransom(level).Success;
            }
        }
        public double RunnerLength { get; set; }
        public double BearerLength { get; set; }
        public double RunnerAngle { get; set; }
        public double BearerAngle { get; set; }
        public LayoutSides RunnerSide { get; set; }
        public LayoutSides BearerSide { get; set; }
        public Segment3 PlacementLine { get; set; }
        public PlankType PlankType { get; set; }
        public LayoutSides LadderBaySide { get; set; }
        public LayoutPosition LadderPlacementSide { get; set; }
        /// <summary>
        /// Computed on every read from the current side and position.
        /// </summary>
        public LayoutCorners LadderCorner { get { return LadderBaySide.ConvertToCorner(LadderPlacementSide); } }
        public TransformLayout? LadderAccessLayout { get; set; }
        public Double OpeningLength { get; set; }
        public Double OpeningWidth { get; set; }
        public InsideLadderAccessTypes InsideLadderAccessType { get; set; }
        public bool IsLadderParallelToRunners { get; set; }
        public bool HasFullSizePlanks { get; set; }
        public bool UseMidTransom { get { return _UseMidTransom && MidTransom != default(Material); } }
        public bool DeckToDeckTransom { get { return InsideLadderAccessType.HasFlag(InsideLadderAccessTypes.DeckToDeck); } }
        /// <summary>
        /// Uses exact equality rather than HasFlag, so a value combining several flags never yields
        /// a double transom.
        /// </summary>
        public bool DoubleTransom { get { return (LadderPlacementSide == LayoutPosition.Center && (InsideLadderAccessType == InsideLadderAccessTypes.TransversePlank || (InsideLadderAccessType == InsideLadderAccessTypes.BearerLengthPlank && IsLadderParallelToRunners))); } }
        public bool IsMiddleLadder { get { return DeckToDeckTransom || DoubleTransom || LadderPlacementSide == LayoutPosition.Center; } }
        public Material MidTransom { get; set; }
        /// <summary>
        /// Assigning null restores the fallback to the default context's lookup; Notifications
        /// below works the same way.
        /// </summary>
        public MaterialList MaterialLookup { get { return _materialLookup ?? DbContextManager.Default.MaterialLookup; } set { _materialLookup = value; } }
        public ResultNotifications Notifications { get { return _notifications ?? DbContextManager.Default.Notifications; } set { _notifications = value; } }

        /// <summary>Determines if a middle-transom can be used for this runner side based on deck rules and material availability.</summary>
        /// <returns>A successful result if a mid-transom can be used; otherwise, the warning or error that was raised.</returns>
        private Result CanUseMidTransom(BayLevel level)
        {
            // With no mid-transoms at all, the warning result is not a success, so _UseMidTransom
            // ends up false.
            if (MaterialLookup.MidTransoms.IsNullOrEmpty())
            {
                return Notifications.AddMaterialWarning("mid-transom", level);
            }

            var plankType = level.PlankType;
            // Ledger -> Deck transoms
            if (InsideLadderAccessType.HasFlag(InsideLadderAccessTypes.TransversePlank))
            {
                // Takes the deck-to-deck transom whose length ranks first when ordered by
                // MathLib.AbsMinus against OpeningWidth; a null length counts as 0.
                MidTransom = MaterialLookup.MidTransoms.Where(x => x.MaterialGroup == MaterialGroup.DeckToDeckTransom).OrderBy(x => MathLib.AbsMinus(OpeningWidth, x.Length.Result(0))).GetFirst();
                if (MidTransom == default(Material))
                {
                    return Notifications.AddMaterialWarning("ledger-to-deck transom", level);
                }
            }
            else if (InsideLadderAccessType.HasFlag(InsideLadderAccessTypes.BearerLengthPlank))
            {
                // Requires a transom whose length equals BearerLength; there is no nearest-fit
                // fallback here.
                MidTransom = MaterialLookup.MidTransoms.Where(x => x.LengthEquals(BearerLength)).FirstOrDefault() ?? default(Material);
                if (MidTransom == default(Material))
                {
                    return Notifications.AddMaterialWarning("mid-transom", level);
                }
            }
            else if (InsideLadderAccessType.HasFlag(InsideLadderAccessTypes.DeckToDeck))
            {
                MidTransom = MaterialLookup.MidTransoms.Where(x => x.MaterialGroup == MaterialGroup.MaterialGroup5001).OrderBy(x => MathLib.AbsMinus(OpeningWidth, x.Length.Result(0))).GetFirst();
                if (MidTransom == default(Material))
                {
                    return Notifications.AddMaterialWarning("deck-to-deck mid-transom", level);
                }
            }

            // Uses the smaller of the actual and nominal lengths.
            var detectedLength = MathLib.MinValue(new[] { MidTransom.ActualLength.Result(), MidTransom.Length.Result() });
            // Marks a group-5 transom as a deck transom when its length is more than 304.8 under
            // nominal: nominal 2000 with actual 1600 gives 1600 < 1695.2, so true.
            var foundDeckTransom = MidTransom.MaterialGroup == MaterialGroup.MaterialGroup5 && detectedLength < MathLib.Minus(MidTransom.Length.Result(), 304.8);
            HasFullSizePlanks = MidTransom.MaterialGroup != MaterialGroup.MaterialGroup5 || foundDeckTransom;

            // From here each rule returns on its first failure, so only one error is raised per
            // check.
            if (foundDeckTransom && IsMiddleLadder)
            {
                return Notifications.AddError(string.Concat("This type of intermediate transom cannot be used with centered ladders in ", level.GetElementAddress()));
            }
            if (plankType == PlankType.WoodPlank && InsideLadderAccessType != InsideLadderAccessTypes.BearerLengthPlank)
            {
                return Notifications.AddError(string.Concat("Inside deck transoms cannot be used with wood planks in ", level.GetElementAddress()));
            }

            // The deck left beside the opening: a 1000 bearer with a 600 opening leaves a 400
            // span.
            double longPlankSpan = MathLib.Minus(BearerLength, OpeningWidth);

            // Bearer-length planks are exempt from the minimum-gap rule.
            if (longPlankSpan < AppSettings.Default.PlankMinWidth && InsideLadderAccessType != InsideLadderAccessTypes.BearerLengthPlank)
                return Notifications.AddError(string.Concat("Gap is too small for inside deck transom in ", level.GetElementAddress()));

            if (DeckToDeckTransom && IsLadderParallelToRunners)
                return Notifications.AddError(string.Concat("Cannot use inside deck transoms with current plank direction in ", level.GetElementAddress()));

            if (!IsLadderParallelToRunners && IsMiddleLadder && InsideLadderAccessType == InsideLadderAccessTypes.TransversePlank)
                return Notifications.AddError(string.Concat("Cannot use inside deck transoms with current plank direction in ", level.GetElementAddress()));

            // Full-size planking needs a plank of the exact runner length that is narrower than
            // the remaining span.
            if (HasFullSizePlanks && MaterialLookup.Planks[plankType].FirstOrDefault(x => x.LengthEquals(RunnerLength) && x.Width.Result() < longPlankSpan) == default(Material))
            {
                return Notifications.AddError(string.Concat("Cannot use inside deck transoms in ", level.GetElementAddress()));
            }

            // Deck left along the runners after the opening, which must still fit a minimum-width
            // plank.
            var remDecksize = MathLib.Minus(RunnerLength, OpeningLength);
            if (remDecksize < AppSettings.Default.PlankMinWidth)
            {
                return Notifications.AddError(string.Concat("There is not enough room for decking with mid-transoms in ", level.GetElementAddress()));
            }
            return Result.Ok();
        }

        /// <summary>
        /// After this, MaterialLookup and Notifications fall back to the defaults instead of
        /// returning null, and UseMidTransom becomes false.
        /// </summary>
        public void Dispose()
        {
            Notifications = null;
            MaterialLookup = null;
            MidTransom = null;
        }
    }
}
