/*
 * Converts a legacy scaffold drawing into the newer document model, saves it in a LiteDB file, and
 * embeds that file back into the Visio package. ConvertDrawing is the entry point. It calls
 * ConvertToLiteDbFile, which extracts the legacy data file, and ConvertLegacyData, which
 * deserializes that file. TransferLegacyDataToLiteDbFile then writes, in order: part mods, metrics
 * units, the bill of materials, the concept model, the assembly, the document, structures, and
 * bays with their children. The many ConvertOptions overloads copy legacy option objects field by
 * field into their Data counterparts and return null for null input. Two static dictionaries carry
 * ids between these steps. Material ids must be registered before the model is converted, and
 * parents before their children, so the order of the calls matters. ConvertDrawing also reads the
 * id map after the transfer, to rewrite Guid cell values in the Visio page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.LegacyData;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Designer.Library.Utility;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using LiteDB;
using NLog;
using HideFlags = Ixrodor.Exchange.Core.HideFlags;

namespace Ixrodor.Designer.Library.LegacyData
{
    // the legacy classes, not the Library ones of the same names
    using BayLevelOptions = Ixrodor.Designer.LegacyData.BayLevelOptions;
    using BoilerOptions = Ixrodor.Designer.LegacyData.BoilerOptions;
    using BracingOptions = Ixrodor.Designer.LegacyData.BracingOptions;
    using DeckAccessOptions = Ixrodor.Designer.LegacyData.DeckAccessOptions;
    using DeckingOptions = Ixrodor.Designer.LegacyData.DeckingOptions;
    using FallProtectionOptions = Ixrodor.Designer.LegacyData.FallProtectionOptions;
    using HorizontalOptions = Ixrodor.Designer.LegacyData.HorizontalOptions;
    using MidTransomOptions = Ixrodor.Designer.LegacyData.MidTransomOptions;
    using NodeOptions = Ixrodor.Designer.LegacyData.NodeOptions;
    using StairOptions = Ixrodor.Designer.LegacyData.StairOptions;
    using VerticalOptions = Ixrodor.Designer.LegacyData.VerticalOptions;
    using Materials = Ixrodor.Exchange.Core.Materials;

    /// <summary>
    /// Static extension methods that turn legacy option and entity objects into Data records, plus
    /// the file-level steps that drive them. The converters read and write the two static maps
    /// below. Their results therefore depend on which entities have already been converted within
    /// the current TransferLegacyDataToLiteDbFile call.
    /// </summary>
    public static class Converters
    {
        /// <summary>
        /// Maps each legacy entity Guid to the ObjectId given to its converted record. It is filled
        /// through AddParentIdPair by ConvertModel, ConvertStructure and ConvertBay. The converters
        /// of children read it to set parentId, structureId and modelId, and ConvertDrawing reads
        /// it to rewrite Guid values in Visio cells. A lookup for an entity that has not been
        /// converted yet finds nothing.
        /// </summary>
        private static Dictionary<Guid, ObjectId> ParentIdMapping = new Dictionary<Guid, ObjectId>();

        /// <summary>
        /// Maps a legacy material ID string to the ObjectId of its MaterialData. ConvertBom fills
        /// it before the model is converted, so that HorizontalOptions conversion and the stair
        /// tower branch of ConvertStructure can resolve material ids. An ID never seen in the BOM
        /// has no entry, and those fields are then left unset.
        /// </summary>
        private static Dictionary<string, ObjectId> MaterialIdMapping = new Dictionary<string, ObjectId>();
        
        #region Transform

        /// <summary>
        /// Returns null for a null transform. Otherwise each vector is converted only when present,
        /// so a missing legacy vector leaves the matching TransformData field null rather than
        /// zero.
        /// </summary>
        public static TransformData ConvertTransform(this TransformOptions xOptions)
        {
            if (xOptions is null)
                return null;

            // The layout comes from the alignment, plan side, placement and end side of the same
            // TransformOptions. These are combined by the ConvertToLayout overload further down.
            return new TransformData
            {
                position = xOptions._BasePoint?.AsValueSet3D(),
                rotation = xOptions._Rotations?.AsValueSet3D(),
                scale = xOptions._Scale?.AsValueSet3D(),
                order = xOptions._Order?.AsValueSet3D(),
                layout = xOptions.ConvertToLayout()
            };
        }

        #endregion

        #region Vertical Brace

        /// <summary>
        /// Maps the vertical-brace fields of a legacy BracingOptions. Enum casts carry the numeric
        /// value across, so each legacy member becomes the new member with the same number.
        /// braceInsideDecks is the negation of _SkipBraceOnDeck, and null stays null: a skip flag
        /// of true gives false, false gives true. _StartNodeIndex becomes baseNodeOffset and
        /// _NumNodesHigh becomes numNodes.
        /// </summary>
        public static BracingOptionsData ConvertVerticalBraceOptions(this BracingOptions xOptions)
        {
            if (xOptions is null)
                return null;

            // Longitudinal and transverse spacings are cast to int?, so any fractional part of the
            // legacy value is dropped.
            return new BracingOptionsData
            {
                braceDirection = (HeadDirection?)xOptions._BraceDirection,
                braceInternalBays = xOptions._InternalBracing,
                braceType = (BraceType?)xOptions._BraceType,
                baseNodeOffset = xOptions._StartNodeIndex,
                numNodes = xOptions._NumNodesHigh,
                horizontalSpacing = (int?)xOptions._LongitudinalSpacing,
                lateralSpacing = (int?)xOptions._TransverseSpacing,
                faceBraceAtEnd = xOptions._ForceEndBrace,
                braceWorkingFace = xOptions._BraceWorkingFace,
                braceInsideDecks = xOptions._SkipBraceOnDeck == null ? null : (bool?) !xOptions._SkipBraceOnDeck,
                clampType = (ClampType?)xOptions._ClampType
            };
        }

        #endregion

        #region Horizontal Brace

        /// <summary>
        /// Reads the same legacy BracingOptions type as the vertical converter but keeps the
        /// plan-brace fields: the horizontal brace configuration and the vertical spacing. The
        /// node-offset and face fields that the vertical version copies are not taken.
        /// </summary>
        public static PlanBraceOptionsData ConvertPlanBraceOptions(this BracingOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new PlanBraceOptionsData
            {
                braceDirection = (HeadDirection?)xOptions._BraceDirection,
                braceInternalBays = xOptions._InternalBracing,
                braceType = (BraceType?)xOptions._BraceType,
                planConfig = (PlanBraceConfig?)xOptions._HorBraceConfig,
                verticalSpacing = (int?)xOptions._VerticalSpacing,
                clampType = (ClampType?)xOptions._ClampType
            };
        }

        #endregion

        #region Decking Options

        /// <summary>
        /// skipPlanks is true only when PlankArrangement equals ePlankArrangement.None. Every other
        /// value gives false, so skipPlanks is never null. Lengths go through ToFxValue without a
        /// unit type. The nullable enum casts keep a missing legacy value as null.
        /// </summary>
        public static DeckingOptionsData ConvertOptions(this DeckingOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new DeckingOptionsData
            {
                skipPlanks = xOptions.PlankArrangement == ePlankArrangement.None,
                plankedBays = (PlankedBays?)xOptions.PlankedBays,
                overlap = xOptions._Overlap,
                edgeOffset = FxValueExtensions.ToFxValue(xOptions._MinEdgeDist),
                plankWidth = FxValueExtensions.ToFxValue(xOptions._PlankWidth),
                startLevel = xOptions._PlankStartLevel,
                plankType = (PlankType?)xOptions._PlankType,
                plankDirection = (AlignDirection?)xOptions._PlankDirection,
                cornerDeckShape = (CornerDeckShape?)xOptions._CornerDeckShape,
                plankedLevelsConfig = (PlankedLevels?)xOptions._PlankedLevelsConfig,
                layoutOptions = (PlankSelection?)xOptions._LayoutFitType
            };
        }

        #endregion

        #region Access Options

        /// <summary>
        /// The access position goes through ConvertTransform, which returns null when the legacy
        /// Position is absent. Inside and outside vertical types are cast into the Materials
        /// namespace enum, which the alias at the top of the file selects.
        /// </summary>
        public static DeckAccessOptionsData ConvertOptions(this DeckAccessOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new DeckAccessOptionsData
            {
                transform = ConvertTransform(xOptions.Position),
                insideAccessType = (InsideLadderAccessTypes?)xOptions._InsideAccessType,
                insideAccessFallProtection = xOptions._InsideFallProtection,
                insideAccessLength = FxValueExtensions.ToFxValue(xOptions._InsideAccessLength),
                insideAccessWidth = FxValueExtensions.ToFxValue(xOptions._InsideAccessWidth),
                outsideAccessSize = FxValueExtensions.ToFxValue(xOptions._OutsideEntranceSize),
                outsideAccessVertical = (Materials.AccessVerticalType?)xOptions._OutsideAccessVerticalType,
                insideAccessVertical = (Materials.AccessVerticalType?)xOptions._InsideAccessVerticalType,
                outsideAccessSide = (LayoutPosition?)xOptions._OutsideEntranceSide,
                outsideAccessType = (OutsideLadderAccessTypes?)xOptions._OutsideAccessType
            };
        }

        #endregion

        #region Ladder Run Options

        /// <summary>
        /// Copies the ladder run fields. The nested deck access options use the DeckAccessOptions
        /// overload, which tolerates null. The incline angle is tagged UnitType.Angle while the
        /// other sizes use the default. _LandingSpacing is cast to int? and becomes levelsPerRun,
        /// so any fractional part is lost.
        /// </summary>
        public static LadderOptionsData ConvertOptions(this LadderRunOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new LadderOptionsData
            {
                ladderType = (LadderTypes?)xOptions._LadderType,
                materialType = (LadderMaterial?)xOptions._LadderMaterialType,
                cageType = (LadderCageType?)xOptions._LadderCageType,
                ladderRunConfig = (LadderConfig?)xOptions._LadderRunConfig,
                topLevel = xOptions._TopLevel,
                startLevel = xOptions._StartLevel,
                ladderBrackets = xOptions._NumLadderBracket,
                sideBracketLanding = xOptions._SideBracketLanding,
                verticalSupportTube = xOptions._VerSupportTube,
                horizontalSupportTubes = xOptions._HorSupportTubes,
                stackedInLine = xOptions._StackedInLine,
                cageStartHeight = FxValueExtensions.ToFxValue(xOptions._LadderCageStartHeight),
                cageSpacing = FxValueExtensions.ToFxValue(xOptions._LadderCageGap),
                sideBracketSize = FxValueExtensions.ToFxValue(xOptions._SideBracketSize),
                deckAccessOptions = xOptions._DeckAccessOptions.ConvertOptions(),
                inclineAngle = FxValueExtensions.ToFxValue(xOptions._InclineAngle, UnitType.Angle),
                levelsPerRun = (int?)xOptions._LandingSpacing,
                aboveDeckHeight = FxValueExtensions.ToFxValue(xOptions._AboveDeckDist),
                groundOffset = FxValueExtensions.ToFxValue(xOptions._GroundStartOffset),
                deckOffset = FxValueExtensions.ToFxValue(xOptions._DeckStartOffset),
                direction = (AlignDirection?)xOptions.LadderOrientation
            };
        }

        #endregion

        #region Stair Options

        /// <summary>
        /// Returns null for null options. halfPlanked takes _HalfPlanked and falls back to
        /// _HalfBayPlanked only when the first is null. The runner and bearer bay options are
        /// always created, even when the legacy lengths are null, in which case their baySize is
        /// null.
        /// </summary>
        public static StairOptionsData ConvertOptions(this StairOptions xOptions)
        {
            if (xOptions is null)
            {
                return null;
            }

            return new StairOptionsData
            {
                plankFirstLevel = xOptions._PlankFirstLevel,
                stepDownBracket = xOptions._AddStepDownBracket,
                useStairUnit = xOptions._UseStairUnit,
                halfPlanked = xOptions._HalfPlanked ?? xOptions._HalfBayPlanked,
                landingSides = (LayoutSides?)xOptions._LandingSides,
                landingType1 = (StairLandingType?)xOptions._LeftLandingType,
                landingType2 = (StairLandingType?)xOptions._RightLandingType,
                stairTowerType = (StairTowerType?)xOptions._StairTowerType,
                stairSupportType = (Materials.StairSupportType?)xOptions._StairSupportType,
                innerHandrailType = (StairHandrailType?)xOptions._InnerHandrailType,
                outerHandrailType = (StairHandrailType?)xOptions._OuterHandrailType,
                stairArrangement = (StairwayArrangement?)xOptions._StairArrangement,
                builtInRestDeck = (LayoutPosition?)xOptions._BuiltInRestDeck,
                inBayRestDeck = (LayoutPosition?)xOptions._InBayRestDeck,
                stairDirection = (HeadDirection?)xOptions._StairwayDirection,
                stairWidth = FxValueExtensions.ToFxValue(xOptions._StairWidth),
                stairBayRunner = new HorizontalOptionsData { baySize = FxValueExtensions.ToFxValue(xOptions._StairwayBayLength) },
                stairBayBearer = new HorizontalOptionsData { baySize = FxValueExtensions.ToFxValue(xOptions._StairBayWidth) },
                halfWidthStairs = xOptions._HalfWidthStairs,
                stairGuardrails = xOptions._NumStairGuardrails,
                stairHeight = FxValueExtensions.ToFxValue(xOptions._StairLevelHeight),
            };
        }

        #endregion

        #region Loading Options

        /// <summary>
        /// Live and wind loads are tagged UnitType.BaseMetricsQty instead of a length unit. The
        /// usable deck count is copied as is.
        /// </summary>
        public static LoadOptionsData ConvertOptions(this LoadingOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new LoadOptionsData
            {
                unitLiveLoad = FxValueExtensions.ToFxValue(xOptions._UnitLiveLoad, UnitType.BaseMetricsQty),
                unitWindLoad = FxValueExtensions.ToFxValue(xOptions._UnitWindLoad, UnitType.BaseMetricsQty),
                usableDecks = xOptions._NumUsableDecks
            };
        }

        #endregion

        #region Fall Protection Options

        /// <summary>
        /// The guardrail type is collapsed by ConvertGuardrailType, so several legacy kinds share
        /// one new value. The count of guardrails is handled separately below.
        /// </summary>
        public static FallProtectionOptionsData ConvertOptions(this FallProtectionOptions xOptions)
        {
            if (xOptions is null)
                return null;

            var options = new FallProtectionOptionsData
            {
                numGuardrails = xOptions._NumGuardrails,
                nettingNodes = xOptions._NettingNumNodes,
                nettingNodeOffset = xOptions._NettingNodeOffset,
                guardrailType = xOptions._GuardrialType.ConvertGuardrailType(),
                toeBoardType = (ToeBoardType?)xOptions._ToeBoardType,
                skipNodes = xOptions._SkipGuardrails
            };

            // When the legacy count is missing, the underlying integer of the legacy guardrail
            // type is used as the count, but only if it passes IsInRange(2, 4). For example, an
            // integer of 3 gives numGuardrails = 3, while 0 or 1 leaves the count null. An
            // explicit _NumGuardrails always takes precedence.
            if (options.numGuardrails == null && xOptions._GuardrialType != null)
            {
                var num = (int)xOptions._GuardrialType.Value;
                
                if (num.IsInRange(2, 4))
                {
                    options.numGuardrails = num;
                }
            }

            return options;
        }

        #endregion

        #region Tie Options

        public static TieOptionsData ConvertOptions(this TieSupportOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new TieOptionsData
            {
                startLevel = xOptions._StartLevel,
                horizontalSpacing = (int?)xOptions._HorizontalSpacing,
                verticalSpacing = (int?) xOptions._VerticalSpacing,
                tieType = (TieType?) xOptions._TieType,
                nodeOffset = xOptions._StartNodeIndex,
                addTieToEnd = xOptions._ForceEndTie,
                windowTieOpening = FxValueExtensions.ToFxValue(xOptions._WindowTieOpeningSize),
                tubeExtension = FxValueExtensions.ToFxValue(xOptions._TubeExtension)
            };
        }

        #endregion

        #region Side Options

        /// <summary>
        /// Builds the options of one bay side. It composes the fall protection, vertical brace,
        /// tie, ledger and bracket converters, each of which returns null for a missing part.
        /// baySide comes from the legacy ParentSide. The structure, bay and level converters
        /// overwrite baySide with the key of the side dictionary.
        /// </summary>
        public static SideOptionsData ConvertOptions(this PanelOptions xOptions)
        {
            if (xOptions is null)
                return null;

            var options = new SideOptionsData
            {
                ledger = xOptions._HasLedger,
                guardrail = xOptions._HasGuardrail,
                toeBoard = xOptions._HasToeBoard,
                verticalBrace = xOptions._HasVerticalBrace,
                sideBracket = xOptions._HasSideBracket,
                netting = xOptions._HasNetting,
                workingSide = xOptions._HasBuilding,
                stairGuardrail = xOptions._HasStairGuardrail,
                accessSide = (LayoutPosition?)xOptions._AccessSide,
                tieSides = (LayoutPosition?)xOptions._TieSides,
                baseNodeOffset = xOptions._BaseNodeIndex,
                bracketConfig = (BracketConfig?)xOptions._SideBracketConfig,
                fallProtectionOptions = xOptions._FallProtectionOptions.ConvertOptions(),
                bracingOptions = xOptions._VerBraceOptions.ConvertVerticalBraceOptions(),
                tieOptions = xOptions._TieSupportOptions.ConvertOptions(),
                ledgerOptions = xOptions._LedgerOptions.ConvertOptions(),
                bracketOptions = xOptions._BracketOptions.ConvertOptions(),
                baySide = (LayoutSides?) xOptions.ParentSide,
                loadingSide = xOptions._LoadingSide
            };

            // A side that has a side bracket but no explicit guardrail setting gets guardrail =
            // false instead of null. For example, _HasSideBracket = true with _HasGuardrail = null
            // gives guardrail false. An explicit legacy guardrail flag is kept as it is.
            if (options.sideBracket == true && xOptions._HasGuardrail == null)
            {
                options.guardrail = false;
            }
            
            // The legacy guardrail options are stored as guardrailMaterial inside the fall
            // protection options. They are stored only when those exist, so without fall
            // protection options they are not carried over.
            if (options.fallProtectionOptions != null)
            {
                options.fallProtectionOptions.guardrailMaterial = xOptions._GuardrailOptions.ConvertOptions();
            }

            return options;
        }

        #endregion

        #region Mid Transom Options

        /// <summary>
        /// Copies the mid-transom settings. The legacy _Alignment is turned into a TransformLayout
        /// by the eContentAlignment converter, which yields null for a missing or unmapped
        /// alignment.
        /// </summary>
        public static MidTransomOptionsData ConvertOptions(this MidTransomOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new MidTransomOptionsData
            {
                addMidTransoms = xOptions._AddMidTransoms,
                buttDecks = xOptions._ButtDecks,
                equalDeckSplit = xOptions._EqaulDeckSplit,
                quantity = xOptions._Quantity,
                maxDeckLength = FxValueExtensions.ToFxValue(xOptions._MaxDeckLength),
                removeLedgers = xOptions._RemoveLedgers,
                spacing = FxValueExtensions.ToFxValue(xOptions._Spacing),
                sideOffset = FxValueExtensions.ToFxValue(xOptions._LateralOffset),
                startDistance = FxValueExtensions.ToFxValue(xOptions._StartDistance),
                transomType = (MidTransomTypes?) xOptions._TransomType,
                layout = xOptions._Alignment.ConvertToLayout()
            };
        }

        #endregion

        #region Horizontal Options

        /// <summary>
        /// Converts a runner or bearer setting, with its split options converted by the matching
        /// overload.
        /// </summary>
        public static HorizontalOptionsData ConvertOptions(this HorizontalOptions xOptions)
        {
            if (xOptions is null)
                return null;

            var options = new HorizontalOptionsData
            {
                partNo = xOptions._PartNo,
                baySize = FxValueExtensions.ToFxValue(xOptions._BaySize),
                materialType = (HorizontalTypes?)xOptions._MaterialType,
                splitSide = (LayoutPosition?)xOptions._SplitSide,
                splitOptions = ConvertOptions(xOptions._SplitOptions),
            };

            // materialId is set only when the legacy material ID is non-empty and ConvertBom
            // already registered it. Otherwise materialId keeps the default of the new object.
            if (!xOptions._MaterialID.IsNullOrEmpty() && MaterialIdMapping.ContainsKey(xOptions._MaterialID))
            {
                options.materialId = MaterialIdMapping[xOptions._MaterialID];
            }

            return options;
        }

        #endregion

        #region Bay Level Options

        /// <summary>
        /// Combines the level flags with the nested side, mid-transom, access, decking, plan-brace
        /// and stair converters. _NumLiftNodes becomes numNodes, which
        /// TransferLegacyDataToLiteDbFile may later clear for the top level.
        /// </summary>
        public static BayLevelOptionsData ConvertOptions(this BayLevelOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new BayLevelOptionsData()
            {
                bottomNetting = xOptions._HasBottomNetting,
                planked = xOptions._IsPlanked,
                addStair = xOptions._HasStairs,
                planBrace = xOptions._HasHorBrace,
                baseNodeOffset = xOptions._DeckNodeIndex,
                sideOptions = ConvertOptions(xOptions.SideOptions),
                midTransomOptions = ConvertOptions(xOptions._MidTransomOptions),
                deckAccessOptions = ConvertOptions(xOptions._DeckAccessOptions),
                deckingOptions = ConvertOptions(xOptions._DeckingOptions),
                planBraceOptions = ConvertPlanBraceOptions(xOptions._HorBracingOptions),
                stairOptions = ConvertOptions(xOptions._StairOptions),
                numNodes = xOptions._NumLiftNodes
            };
        }

        #endregion

        #region Node Options

        /// <summary>
        /// Node spacing and offsets use the default unit. The minimum inner angle and both
        /// tolerances are tagged UnitType.Angle.
        /// </summary>
        public static NodeOptionsData ConvertOptions(this NodeOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new NodeOptionsData
            {
                nodeType = (VerticalNodeTypes?)xOptions._NodeType,
                spacing = FxValueExtensions.ToFxValue(xOptions._NodeSpacing),
                topOffset = FxValueExtensions.ToFxValue(xOptions._TopNodeDist),
                baseOffset = FxValueExtensions.ToFxValue(xOptions._BottomNodeDist),
                minInnerAngle = FxValueExtensions.ToFxValue(xOptions._MinInnerAngle, UnitType.Angle),
                rightAnglesTol = FxValueExtensions.ToFxValue(xOptions._RightAnglesTol, UnitType.Angle),
                midAngleTol = FxValueExtensions.ToFxValue(xOptions._MidAngleTol, UnitType.Angle),
                doubleNodeDist = FxValueExtensions.ToFxValue(xOptions._DoubleNodeDist),
            };
        }

        #endregion

        #region Vertical Options

        /// <summary>
        /// Rotations and slopes are tagged as angles, and jack heights, mat sizes and the pin
        /// height use the default unit. addStarter is taken from _UseBaseCollar. The top and base
        /// node offsets become topExtraNodes and baseExtraNodes. Node options are converted through
        /// their own overload.
        /// </summary>
        public static VerticalOptionsData ConvertOptions(this VerticalOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new VerticalOptionsData
            {
                topRotation = FxValueExtensions.ToFxValue(xOptions.TopRotation, UnitType.Angle),
                baseRotation = FxValueExtensions.ToFxValue(xOptions.BaseRotation, UnitType.Angle),
                topSlope = FxValueExtensions.ToFxValue(xOptions._TopSlope, UnitType.Angle),
                baseSlope = FxValueExtensions.ToFxValue(xOptions._BottomSlope, UnitType.Angle),
                casterSize = FxValueExtensions.ToFxValue(xOptions._CasterSize),
                defaultSize = FxValueExtensions.ToFxValue(xOptions._DefaultMatSize),
                startSize = FxValueExtensions.ToFxValue(xOptions._StarterMatSize),
                sillBoards = xOptions._NumSillBoards,
                baseType = (JackType?)xOptions._BaseJackType,
                headerType = (HeaderType?)xOptions._HeaderType,
                addBaseJack = xOptions._HasBaseJack,
                baseJackHeight = FxValueExtensions.ToFxValue(xOptions._BaseJackHeight),
                topJackHeight = FxValueExtensions.ToFxValue(xOptions._HeaderJackHeight),
                pinHeight = FxValueExtensions.ToFxValue(xOptions._PinHeight),
                addStarter = xOptions._UseBaseCollar,
                spigotLessTop = xOptions._SpigotLessTop,
                useDeckAdapter = xOptions._UseDeckAdapter,
                topExtraNodes = xOptions._TopNodeOffset,
                baseExtraNodes = xOptions._BaseNodeOffset,
                nodeOptions = xOptions.NodeOptions.ConvertOptions()
            };
        }

        #endregion

        #region Layout Options

        /// <summary>
        /// Converts bay layout sizes, runner, bearer and bracket options, and the three offset
        /// targets. The legacy layout levels keep only numNodes and planked. sideOffsets always
        /// starts as an empty dictionary, so later code can add to it without a null check.
        /// </summary>
        public static BayLayoutOptionsData ConvertOptions(this LayoutOptions xOptions)
        {
            if (xOptions is null)
                return null;

            var options = new BayLayoutOptionsData
            {
                length = FxValueExtensions.ToFxValue(xOptions._Length),
                width = FxValueExtensions.ToFxValue(xOptions._Width),
                height = FxValueExtensions.ToFxValue(xOptions._Height),
                minGuardrailGap = FxValueExtensions.ToFxValue(xOptions._MinGuardrailGap),
                runnerOptions = ConvertOptions(xOptions._RunnerOptions),
                bearerOptions = ConvertOptions(xOptions._BearerOptions),
                bracketOptions = ConvertOptions(xOptions._BracketOptions),
                topOffsetTarget = ConvertTopOffsetTarget(xOptions._TopOffsetElementType),
                baseOffsetTarget = ConvertBaseOffsetTarget(xOptions._BottomOffsetElementType),
                faceOffsetTarget = ConvertFaceOffsetTarget(xOptions._WallOffsetElementType),
                layoutLevels = xOptions._LayoutLevels?.Select(x => new BayLevelOptionsData()
                {
                    numNodes = x.NumNodes,
                    planked = x.Planked
                }).ToList(),
                sideOffsets = new Dictionary<Directions3d, FxValue>()
            };

            // Only side offsets that carry a value are copied. The eSide key of each is turned
            // into Directions3d flags, and a null FxValue becomes its default. Two keys that
            // convert to the same direction overwrite each other, and the last one wins.
            if (!xOptions._SideOffsets.IsNullOrEmpty())
            {
                foreach (var sideOffset in xOptions._SideOffsets
                    .Where(x => x.Value.HasValue))
                {
                    options.sideOffsets[sideOffset.Key.ConvertToDirection3d()] = FxValueExtensions.ToFxValue(
                        sideOffset.Value, UnitType.ModelSpace).GetValueOrDefault();
                }
            }

            // The top and bottom level offsets go into the same dictionary under Top and Bottom.
            // The side-offset keys convert only to X and Y directions, so these two entries are
            // kept apart from them.
            if (xOptions._TopLevelOffset != null)
                options.sideOffsets[Directions3d.Top] = FxValueExtensions.ToFxValue(xOptions._TopLevelOffset, UnitType.ModelSpace).GetValueOrDefault();

            if (xOptions._BottomLevelOffset != null)
                options.sideOffsets[Directions3d.Bottom] = FxValueExtensions.ToFxValue(xOptions._BottomLevelOffset, UnitType.ModelSpace).GetValueOrDefault();

            // The locked sides are converted with the same flag mapping as the side offsets. For
            // example, West|East becomes Negative_X combined with Positive_X.
            if (xOptions._LockedOffsetSides != null)
            {
                options.lockedSides = xOptions._LockedOffsetSides.Value.ConvertToDirection3d();
            }

            return options;
        }

        #endregion

        #region Boiler Options

        /// <summary>
        /// Boiler sizes map mostly one to one. flatSlopeAngle copies the slope angle only when
        /// _IsFlatBottom is true, and is null otherwise. Pendants are hidden from selection, view
        /// and output when either hide flag is true. addBullNose is true whenever the nose depth is
        /// neither null nor zero.
        /// </summary>
        public static BoilerOptionsData ConvertOptions(this BoilerOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new BoilerOptionsData
            {
                length = FxValueExtensions.ToFxValue(xOptions._BoilerDepth),
                width = FxValueExtensions.ToFxValue(xOptions._BoilerWidth),
                height = FxValueExtensions.ToFxValue(xOptions._TopElevation),
                topLength = FxValueExtensions.ToFxValue(xOptions._BoilerTopDepth),
                noseDepth = FxValueExtensions.ToFxValue(xOptions._NoseDepth),
                noseStartHeight = FxValueExtensions.ToFxValue(xOptions._NoseStartElevation),
                noseTipHeight = FxValueExtensions.ToFxValue(xOptions._NoseTipElevation),
                noseTopAngle = FxValueExtensions.ToFxValue(xOptions._NoseTopAngle, UnitType.Angle),
                danceFloorHeight = FxValueExtensions.ToFxValue(xOptions._DanceFloorHeight),
                baseElevation = FxValueExtensions.ToFxValue(xOptions.BaseElevation),
                throatHeaderSize = FxValueExtensions.ToFxValue(xOptions._ThroatHeaderSize),
                throatHeaderSpacing = FxValueExtensions.ToFxValue(xOptions._ThroatHeaderSpacing),
                throatOpening = FxValueExtensions.ToFxValue(xOptions._ThroatOpening),
                baseBeamSize = FxValueExtensions.ToFxValue(xOptions._BaseBeamSize),
                slopeAngle = FxValueExtensions.ToFxValue(xOptions._SlopeAngle, UnitType.Angle),
                flatSlopeAngle = xOptions._IsFlatBottom.GetValueOrDefault()
                    ? FxValueExtensions.ToFxValue(xOptions._SlopeAngle, UnitType.Angle)
                    : null,
                pendantsOffset = FxValueExtensions.ToFxValue(xOptions._DistToFistPendants),
                pendantHeight = FxValueExtensions.ToFxValue(xOptions._PendantsHeight),
                pendantsVisibility =
                    xOptions._HidePendants.GetValueOrDefault() || xOptions._Hide3DView.GetValueOrDefault()
                        ? HideFlags.Selection | HideFlags.View | HideFlags.Output
                        : HideFlags.None,
                addBullNose = !xOptions._NoseDepth.IsNullOrZero(),
                cornerChamfer = FxValueExtensions.ToFxValue(xOptions._CornerChamfer),
                flatBottom = xOptions._IsFlatBottom,
                addThroatHeaders = xOptions._ThroatHeaderDecks,
                skipFoundingSystem = xOptions._SkipFoundingSystem,
                pendants = xOptions._Pendants?.Select(x => x.ConvertOptions()).ToList()
            };
        }

        /// <summary>
        /// Treats a null or empty string and the literal "0" as having no boiler options and
        /// returns null. Any other text is deserialized as a legacy BoilerOptions and passed to the
        /// overload above.
        /// </summary>
        public static BoilerOptionsData ConvertOptions(string json)
        {
            return json.IsNullOrEmpty() || json == "0"
                ? null
                : ConvertOptions(JsonHelper.Deserialize<BoilerOptions>(json));
        }

        /// <summary>
        /// Converts one pendant. All five sizes use the default unit, and null input returns null.
        /// </summary>
        internal static BoilerPendantsOptionsData ConvertOptions(this PendantOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new BoilerPendantsOptionsData
            {
                width = FxValueExtensions.ToFxValue(xOptions._Width),
                height = FxValueExtensions.ToFxValue(xOptions._Height),
                depth = FxValueExtensions.ToFxValue(xOptions._Depth),
                distance = FxValueExtensions.ToFxValue(xOptions._Distance),
                spacing = FxValueExtensions.ToFxValue(xOptions._Spacing)
            };
        }

        #endregion

        #region Common Scaff Options

        /// <summary>
        /// Builds the part of SystemOptionsData shared by every legacy options type.
        /// bayLayoutOptions holds only the common side options, and ladderOptions holds only the
        /// deck access options. The Structure, Bay and Model overloads call this first and then
        /// replace those two members with fuller versions.
        /// </summary>
        public static SystemOptionsData ConvertOptions(this CommonScaffOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new SystemOptionsData()
            {
                stairOptions = xOptions._StairOptions?.ConvertOptions(),
                bayLayoutOptions = new BayLayoutOptionsData()
                {
                    sideOptions = xOptions._SideSettings?.CommonOptions?.ConvertOptions()
                },
                loadOptions = xOptions._LoadingOptions?.ConvertOptions(),
                deckingOptions = xOptions._DeckingOptions?.ConvertOptions(),
                midTransomOptions = xOptions._MidTransomOptions?.ConvertOptions(),
                ladderOptions = new LadderOptionsData
                {
                    deckAccessOptions = xOptions._DeckAccessOptions.ConvertOptions()
                },
                planBraceOptions = xOptions._HorBracingOptions.ConvertPlanBraceOptions()
            };
        }

        /// <summary>
        /// Starts from the common conversion and replaces the ladder and vertical options with the
        /// structure's own.
        /// </summary>
        public static SystemOptionsData ConvertOptions(this StructureOptions xOptions)
        {
            if (xOptions is null)
                return null;

            var data = ConvertOptions((CommonScaffOptions) xOptions);
            
            data.ladderOptions = xOptions._LadderRunOptions.ConvertOptions();
            data.verticalOptions = xOptions._VerticalOptions.ConvertOptions();

            // If the structure has no layout options, a new one is made that holds the common side
            // options. When layout options do exist, their side options stay unset here, and
            // ConvertStructure later fills them from the Center side setting.
            var layoutOptions = xOptions._LayoutOptions.ConvertOptions() ?? new BayLayoutOptionsData
            {
                sideOptions = xOptions._SideSettings?.CommonOptions?.ConvertOptions()
            };

            // The bounding paths along and across the structure each pair a base path with a top
            // path. A pair whose two paths are both missing gives null.
            layoutOptions.boundingPathAlong = ConvertPathOptions(xOptions._BasePath, xOptions._TopPath);
            layoutOptions.boundingPathAcross = ConvertPathOptions(xOptions._TransBasePath, xOptions._TransTopPath);
            layoutOptions.bracketConfig = (BracketConfig?) xOptions._SideBracketConfig;
            layoutOptions.connectorType = (StructureCornerType?) xOptions._CornerType;
            layoutOptions.innerConnector = ConvertOptions(xOptions._InsideConnectorOptions);
            layoutOptions.outerConnector = ConvertOptions(xOptions._OutsideConnectorOptions);
            // parentLayout holds only the converted placement of the structure, with no sides,
            // corners or position.
            layoutOptions.parentLayout = new TransformLayout()
            {
                Placement = xOptions._Placement.ConvertPlacement()
            };
            layoutOptions.stepNodes = xOptions._TopLevelStepNodes;
            layoutOptions.ledgersAlong = xOptions._LongBays?.Select(x => x.ConvertOptions()).ToList();
            layoutOptions.ledgersAcross = xOptions._TransBays?.Select(x => x.ConvertOptions()).ToList();
            layoutOptions.ladderLocations = xOptions._LadderPositions?.Select(x => x.ConvertTransform()).ToList();
            layoutOptions.stairLocations = xOptions._StairPositions?.Select(x => x.ConvertTransform()).ToList();
            layoutOptions.circularOptions = ConvertOptions(xOptions._RoundStructureOptions);
            layoutOptions.boilerOptions = ConvertOptions(xOptions._BoilerOptions);
            // Layout levels from _LevelOptions replace those copied from
            // _LayoutOptions._LayoutLevels in the layout converter. The full level converter is
            // used here, and the result is null when _LevelOptions is null.
            layoutOptions.layoutLevels = xOptions._LevelOptions?.Select(x => x.ConvertOptions()).ToList();

            data.bayLayoutOptions = layoutOptions;
            return data;
        }

        /// <summary>
        /// Starts from the common conversion and replaces ladder and vertical options. It then
        /// always builds a new layout object from the bay's bracket config, transform layout,
        /// netting flags, bracket options, common side options and the two support brace settings.
        /// </summary>
        public static SystemOptionsData ConvertOptions(this BayOptions xOptions)
        {
            if (xOptions is null)
                return null;

            var data = ConvertOptions((CommonScaffOptions) xOptions);

            data.ladderOptions = xOptions._LadderRunOptions.ConvertOptions();
            data.verticalOptions = xOptions.VerticalOptions.ConvertOptions();

            var layoutOptions = new BayLayoutOptionsData
            {
                bracketConfig = (BracketConfig?) xOptions.SideBracketConfig,
                layoutLevels = xOptions._LevelOptions?.Select(x => x.ConvertOptions()).ToList(),
                parentLayout = xOptions.Transform.ConvertToLayout(),
                bottomNetting = xOptions._BottomNetting,
                topNetting = xOptions._TopNetting,
                bracketOptions = xOptions._BracketOptions.ConvertOptions(),
                sideOptions = xOptions._SideSettings.CommonOptions.ConvertOptions(),
                baseSupportBraceOptions = xOptions._SupportBraceOptions.ConvertVerticalBraceOptions(),
                topSupportBraceOptions = xOptions._TopSupportBraceOptions.ConvertVerticalBraceOptions()
            };

            data.bayLayoutOptions = layoutOptions;
            return data;
        }

        /// <summary>
        /// Starts from the common conversion and takes layout options from _LayoutOptions. The
        /// common side options that the base call put in data.bayLayoutOptions are copied across
        /// before that member is replaced, so they survive the swap. The manufacturer text is
        /// copied last.
        /// </summary>
        public static SystemOptionsData ConvertOptions(this ModelOptions xOptions)
        {
            if (xOptions is null)
                return null;

            var data = ConvertOptions((CommonScaffOptions) xOptions);

            data.ladderOptions = xOptions._LadderRunOptions.ConvertOptions();
            data.verticalOptions = xOptions._VerticalOptions.ConvertOptions();

            var layoutOptions = xOptions._LayoutOptions?.ConvertOptions();

            layoutOptions.bracketConfig = (BracketConfig?)xOptions._SideBracketConfig;
            layoutOptions.layoutLevels = xOptions._LevelOptions?.Select(x => x.ConvertOptions()).ToList();
            layoutOptions.sideOptions = data.bayLayoutOptions.sideOptions;

            data.bayLayoutOptions = layoutOptions;

            data.manufacturer = xOptions._Manufacturer;
            return data;
        }

        #endregion

        #region Circular Scaf Options

        /// <summary>
        /// Radius, height, thickness and the fixed leg distance are tagged UnitType.ModelSpace, and
        /// the fill and start angles are tagged UnitType.Angle. bestLedger is taken from
        /// _AutoCalcRunners.
        /// </summary>
        public static CircularLayoutOptionsData ConvertOptions(this CircularScafOptions xOptions)
        {
            if (xOptions is null)
                return null;

            return new CircularLayoutOptionsData()
            {
                outerRadius = FxValueExtensions.ToFxValue(xOptions._Radius, UnitType.ModelSpace),
                height = FxValueExtensions.ToFxValue(xOptions._Height, UnitType.ModelSpace),
                thickness = FxValueExtensions.ToFxValue(xOptions._Thickness, UnitType.ModelSpace),
                fillAngle = FxValueExtensions.ToFxValue(xOptions._FillAngle, UnitType.Angle),
                startAngle = FxValueExtensions.ToFxValue(xOptions._StartAngle, UnitType.Angle),
                targetSide = (StructureSide?)xOptions._TargetSide,
                identicalBays = xOptions._IdenticalBays,
                splitClosureBay = xOptions._SplitClosureBay,
                bestLedger = xOptions._AutoCalcRunners,
                layoutType = (CircularLayoutType?)xOptions._LayoutType,
                checkLedgerAngles = xOptions._CheckLedgerAngles,
                ledgerPostAction = (LedgerPostAction?)xOptions._LedgerAction,
                connectBracketBays = xOptions._ConnectBracketBays,
                onlyPlankBrackets = xOptions._PlankBracketsOnly,
                useCornerDeck = xOptions._CornerDeck,
                fixedLegDist = FxValueExtensions.ToFxValue(xOptions._FixedLegDist, UnitType.ModelSpace)
            };
        }

        #endregion

        #region Path Options

        /// <summary>
        /// Returns null only when both paths are null. Each path's point list is converted only
        /// when non-empty. buildingOffsets is always created, even when no delta is present.
        /// </summary>
        public static BoundingPathOptionsData ConvertPathOptions(ScafPathOptions xBasePath, ScafPathOptions xTopPath)
        {
            if (xBasePath is null && xTopPath is null)
                return null;

            var options = new BoundingPathOptionsData();

            if (xBasePath != null && !xBasePath._Points.IsNullOrEmpty())
            {
                options.basePoints = xBasePath._Points.Select(x => x.AsValueSet3D()).ToList();
            }

            if (xTopPath != null && !xTopPath._Points.IsNullOrEmpty())
            {
                options.topPoints = xTopPath._Points.Select(x => x.AsValueSet3D()).ToList();
            }

            options.buildingOffsets = new Dictionary<Directions3d, FxValue>();

            // The X and Y deltas come from the base path, with the top path as fallback. For
            // example, a base _DeltaX0 of null and a top _DeltaX0 of 2.5 put 2.5 under Negative_X.
            // _DeltaY goes only to Positive_Y, and nothing is written for Negative_Y.
            var dx = xBasePath?._DeltaX0 ?? xTopPath?._DeltaX0;
            if (dx.HasValue)
                options.buildingOffsets[Directions3d.Negative_X] = FxValueExtensions.ToFxValue(dx.Value, UnitType.ModelSpace);

            dx = xBasePath?._DeltaX1 ?? xTopPath?._DeltaX1;
            if (dx.HasValue)
                options.buildingOffsets[Directions3d.Positive_X] = FxValueExtensions.ToFxValue(dx.Value, UnitType.ModelSpace);

            dx = xBasePath?._DeltaY ?? xTopPath?._DeltaY;
            if (dx.HasValue)
                options.buildingOffsets[Directions3d.Positive_Y] = FxValueExtensions.ToFxValue(dx.Value, UnitType.ModelSpace);

            // Unlike X and Y, the Z delta is taken from each path separately: the base path fills
            // Bottom and the top path fills Top. Both go through ToFxAngle rather than the
            // ModelSpace conversion.
            if (xBasePath?._DeltaZ != null) 
                options.buildingOffsets[Directions3d.Bottom] = xBasePath._DeltaZ.Value.ToFxAngle();

            if (xTopPath?._DeltaZ != null)
                options.buildingOffsets[Directions3d.Top] = xTopPath._DeltaZ.Value.ToFxAngle();

            return options;
        }

        #endregion

        #region Enum conversion extensions

        /// <summary>
        /// Starts from the alignment layout, or the default layout when the alignment gives null.
        /// It then adds the plan side, placement and end side through the With* helpers. The
        /// transform itself is not null-checked here, and ConvertTransform calls this only after
        /// its own null check.
        /// </summary>
        public static TransformLayout? ConvertToLayout(this TransformOptions xTransform)
        {
            var v = ConvertToLayout(xTransform._Alignment);

            return (Exchange.Core.TransformLayout) v.GetValueOrDefault()
                .WithSides((LayoutSides?) xTransform._PlanSide)
                .WithPlacement(xTransform._Placement.ConvertPlacement())
                .WithPosition((LayoutPosition?) xTransform._EndSide);
        }

        #region ePlacement and eCorner to models enums conversions

        /// <summary>
        /// Edge alignments set Sides, corner alignments set Corners, and Center gives an empty
        /// layout. A null or unlisted value gives null, which ConvertToLayout(TransformOptions)
        /// then treats as the default layout.
        /// </summary>
        public static TransformLayout? ConvertToLayout(this eContentAlignment? oldValue)
        {
            if (oldValue == null)
                return null;

            switch (oldValue.Value)
            {
                case eContentAlignment.Center:
                    return new TransformLayout();

                case eContentAlignment.Left:
                    return new TransformLayout {Sides = LayoutSides.Left};

                case eContentAlignment.Right:
                    return new TransformLayout {Sides = LayoutSides.Right};

                case eContentAlignment.Bottom:
                    return new TransformLayout {Sides = LayoutSides.Bottom};

                case eContentAlignment.Top:
                    return new TransformLayout {Sides = LayoutSides.Top};

                case eContentAlignment.BottomRight:
                    return new TransformLayout {Corners = LayoutCorners.BottomRight};

                case eContentAlignment.BottomLeft:
                    return new TransformLayout {Corners = LayoutCorners.BottomLeft};

                case eContentAlignment.TopLeft:
                    return new TransformLayout {Corners = LayoutCorners.TopLeft};

                case eContentAlignment.TopRight:
                    return new TransformLayout {Corners = LayoutCorners.TopRight};

                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps compass corners to layout corners: SouthEast to BottomRight, SouthWest to
        /// BottomLeft, NorthWest to TopLeft, NorthEast to TopRight. Any other value gives
        /// LayoutCorners.None, and only null input gives null.
        /// </summary>
        public static LayoutCorners? ConvertLayoutCorner(this eCorner? oldValue)
        {
            if (oldValue == null)
                return null;

            LayoutCorners value;

            switch (oldValue.Value)
            {
                case eCorner.SouthEast:
                    value = LayoutCorners.BottomRight;
                    break;

                case eCorner.SouthWest:
                    value = LayoutCorners.BottomLeft;
                    break;

                case eCorner.NorthWest:
                    value = LayoutCorners.TopLeft;
                    break;

                case eCorner.NorthEast:
                    value = LayoutCorners.TopRight;
                    break;

                default:
                    value = LayoutCorners.None;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Compares the underlying integer against the four ePlacement members and returns the
        /// LayoutPlacement of the same name. Any other value, like null, gives null.
        /// </summary>
        public static LayoutPlacement? ConvertPlacement(this ePlacement? oldValue)
        {
            if (oldValue == null)
                return null;

            switch ((int) oldValue)
            {
                case (int) ePlacement.InGrid:
                    return LayoutPlacement.InGrid;

                case (int) ePlacement.InGridMirror:
                    return LayoutPlacement.InGridMirror;

                case (int) ePlacement.OutGrid:
                    return LayoutPlacement.OutGrid;

                case (int) ePlacement.OutGridMirror:
                    return LayoutPlacement.OutGridMirror;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps the top limit of a legacy metrics unit. Bracket and Ladder both give BayThree, None
        /// gives BayFull, and an unlisted value gives NoLimit. Only null input returns null.
        /// </summary>
        public static BayTopTarget? ConvertTopLimit(this eScafUnitTopLimit? oldValue)
        {
            if (oldValue == null)
                return null;

            BayTopTarget value;

            switch (oldValue.Value)
            {
                case eScafUnitTopLimit.None:
                    value = BayTopTarget.BayFull;
                    break;

                case eScafUnitTopLimit.Stair:
                    value = BayTopTarget.BayZero;
                    break;

                case eScafUnitTopLimit.Boiler:
                    value = BayTopTarget.BayOne;
                    break;

                case eScafUnitTopLimit.Bridle:
                    value = BayTopTarget.BayTwo;
                    break;

                case eScafUnitTopLimit.Bracket:
                    value = BayTopTarget.BayThree;
                    break;

                case eScafUnitTopLimit.Ladder:
                    value = BayTopTarget.BayThree;
                    break;

                default:
                    value = BayTopTarget.NoLimit;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Maps the base limit of a legacy metrics unit. None and Bracket both give BayFull, Ladder
        /// gives NodeOne, and an unlisted value gives NoLimit. The order differs from the top-limit
        /// mapping, so Stair gives BayThree here but BayZero at the top.
        /// </summary>
        public static BayBaseTarget? ConvertBaseLimit(this eScafUnitBaseLimit? oldValue)
        {
            if (oldValue == null)
                return null;

            BayBaseTarget value;

            switch (oldValue.Value)
            {
                case eScafUnitBaseLimit.None:
                    value = BayBaseTarget.BayFull;
                    break;

                case eScafUnitBaseLimit.Stair:
                    value = BayBaseTarget.BayThree;
                    break;

                case eScafUnitBaseLimit.Boiler:
                    value = BayBaseTarget.BayTwo;
                    break;

                case eScafUnitBaseLimit.Bridle:
                    value = BayBaseTarget.BayOne;
                    break;

                case eScafUnitBaseLimit.Bracket:
                    value = BayBaseTarget.BayFull;
                    break;

                case eScafUnitBaseLimit.Ladder:
                    value = BayBaseTarget.NodeOne;
                    break;

                default:
                    value = BayBaseTarget.NoLimit;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Splits a combined eSide value with ToEnumList and maps each part: West to Negative_X,
        /// South to Negative_Y, East to Positive_X, North to Positive_Y. The parts are then merged
        /// into one flag value with AddFlag. For example, West|North gives Negative_X combined with
        /// Positive_Y. Parts other than these four sides map to None.
        /// </summary>
        public static Directions3d ConvertToDirection3d(this eSide sides)
        {
            Directions3d ConvertToDirection3d(eSide side)
            {
                switch (side)
                {
                    case eSide.West: return Directions3d.Negative_X;
                    case eSide.South: return Directions3d.Negative_Y;
                    case eSide.East: return Directions3d.Positive_X;
                    case eSide.North: return Directions3d.Positive_Y;

                    default: return Directions3d.None;
                }
            }

            return sides
                .ToEnumList()
                .Aggregate(Directions3d.None,
                    (current, eSide) => current.AddFlag(ConvertToDirection3d(eSide))
                );
        }

        /// <summary>
        /// Chooses the top target for a legacy offset element type. Boiler gives BayZero, Stair
        /// BayOne, StairShelf BayTwo, Bracket BayThree and None BayFull. An unlisted type gives
        /// NoLimit.
        /// </summary>
        public static BayTopTarget? ConvertTopOffsetTarget(this eOffsetElementType? targetType)
        {
            if (targetType is null)
                return null;

            switch (targetType.Value)
            {
                case eOffsetElementType.None:
                    return BayTopTarget.BayFull;

                case eOffsetElementType.Stair:
                    return BayTopTarget.BayOne;

                case eOffsetElementType.StairShelf:
                    return BayTopTarget.BayTwo;

                case eOffsetElementType.Boiler:
                    return BayTopTarget.BayZero;

                case eOffsetElementType.Bracket:
                    return BayTopTarget.BayThree;

                default:
                    return BayTopTarget.NoLimit;
            }
        }

        /// <summary>
        /// Chooses the base target for the same element type. None and Bracket give BayFull, Stair
        /// BayThree, StairShelf BayTwo and Boiler SubOne. An unlisted type gives NoLimit.
        /// </summary>
        public static BayBaseTarget? ConvertBaseOffsetTarget(this eOffsetElementType? targetType)
        {
            if (targetType is null)
                return null;

            switch (targetType.Value)
            {
                case eOffsetElementType.None:
                    return BayBaseTarget.BayFull;

                case eOffsetElementType.Stair:
                    return BayBaseTarget.BayThree;

                case eOffsetElementType.StairShelf:
                    return BayBaseTarget.BayTwo;

                case eOffsetElementType.Boiler:
                    return BayBaseTarget.SubOne;

                case eOffsetElementType.Bracket:
                    return BayBaseTarget.BayFull;

                default:
                    return BayBaseTarget.NoLimit;
            }
        }

        /// <summary>
        /// Chooses the face target. Stair and StairShelf give Exact, while None, Boiler and Bracket
        /// give Standard. An unlisted type gives None, and null input gives null.
        /// </summary>
        public static FaceOffsetTarget? ConvertFaceOffsetTarget(this eOffsetElementType? targetType)
        {
            if (targetType is null)
                return null;

            switch (targetType.Value)
            {
                case eOffsetElementType.None:
                    return FaceOffsetTarget.Standard;

                case eOffsetElementType.Stair:
                    return FaceOffsetTarget.Exact;

                case eOffsetElementType.StairShelf:
                    return FaceOffsetTarget.Exact;

                case eOffsetElementType.Boiler:
                    return FaceOffsetTarget.Standard;

                case eOffsetElementType.Bracket:
                    return FaceOffsetTarget.Standard;

                default:
                    return FaceOffsetTarget.None;
            }
        }

        #endregion

        /// <summary>
        /// Collapses the legacy guardrail kinds. Double, Triple and Manual all become Double,
        /// MidRail and Skip keep their names, and anything else becomes Single. The fall protection
        /// converter recovers the count separately from the legacy integer.
        /// </summary>
        public static GuardrailType? ConvertGuardrailType(this eGuardrailType? xValue)
        {
            if (!xValue.HasValue)
                return null;

            return xValue == eGuardrailType.Double || xValue == eGuardrailType.Triple || xValue == eGuardrailType.Manual
                ? GuardrailType.Double
                : xValue == eGuardrailType.MidRail ? GuardrailType.MidRail :
                xValue == eGuardrailType.Skip ? GuardrailType.Skip : GuardrailType.Single;
        }

        public static SystemTypes? ConvertSystemType(this eScafSystemID? xValue)
        {
            if (!xValue.HasValue)
                return null;

            // a material may serve several systems: map each flag, anything else is Other
            var known = eScafSystemID.Ringlock | eScafSystemID.Frame | eScafSystemID.Cuplock;
            // For example, Ringlock|Frame gives Ringlock|Frame. Ringlock plus a bit outside the
            // three known flags gives Ringlock|Other. A value with none of the three flags gives
            // Other alone.
            var systems = (xValue.Value.HasFlag(eScafSystemID.Ringlock) ? SystemTypes.Ringlock : 0) |
                (xValue.Value.HasFlag(eScafSystemID.Frame) ? SystemTypes.Frame : 0) |
                (xValue.Value.HasFlag(eScafSystemID.Cuplock) ? SystemTypes.Cuplock : 0);
            return (xValue.Value & ~known) != 0 || systems == 0 ? systems | SystemTypes.Other : systems;
        }

        /// <summary>
        /// Single-valued counterpart of the flag conversion. Ringlock, Frame and Cuplock keep their
        /// names and every other value becomes Other.
        /// </summary>
        public static SystemTypes? ConvertSystemType(this eScafSystem? xValue)
        {
            if (!xValue.HasValue)
                return null;

            return xValue == eScafSystem.Ringlock ? SystemTypes.Ringlock :
                xValue == eScafSystem.Frame ? SystemTypes.Frame :
                xValue == eScafSystem.Cuplock ? SystemTypes.Cuplock : SystemTypes.Other;
        }

        #endregion

        #region Coverters

        /// <summary>
        /// Runs the whole conversion and returns the path of the converted drawing, with the backup
        /// file name attached as a success message. The LiteDB file must be built first, because
        /// building it refills ParentIdMapping, which the cell rewrite below reads. A failure from
        /// that step is returned before any file is copied or changed.
        /// </summary>
        public static Result<string> ConvertDrawing(string sourceFilePath, string outputFilePath = null)
        {
            var dbResult = ConvertToLiteDbFile(sourceFilePath);

            if (dbResult.Failed)
            {
                return dbResult;
            }

            var dbFilePath = dbResult.Value;
            // The backup name swaps the extension for vsdx.v plus the short designer version, with
            // dots turned to underscores, plus .bak. For example, drawing.vsdx with a short
            // version A.B becomes drawing.vsdx.vA_B.bak. An existing backup of that name is
            // overwritten.
            var versionStr = VisioHelper.GetDesignerShortVersion(sourceFilePath).Replace(".", "_");
            var newFilename = Path.ChangeExtension(sourceFilePath, $"vsdx.v{versionStr}.bak");

            // Create a backup before conversion
            File.Copy(sourceFilePath, newFilename, true);

            // With an output path, the source is copied there under a .vsdx extension and all
            // later edits go to the copy. The source file is then only read and backed up. The
            // returned path is the copy.
            if (!string.IsNullOrEmpty(outputFilePath))
            {
                outputFilePath = Path.ChangeExtension(outputFilePath, "vsdx");
                File.Copy(sourceFilePath, outputFilePath, true);

                sourceFilePath = outputFilePath;
            }

            using (var visioPackage = new VisioPackage(sourceFilePath))
            {
                var packagePart = visioPackage.GetPlanPage();

                if (packagePart != null)
                {
                    // Update ParentId format
                    var xDoc = visioPackage.GetXMLFromPart(packagePart);

                    // Wraps every element that has a V attribute as a Visio cell. Any value that
                    // parses as a Guid present in ParentIdMapping is replaced by the string form
                    // of the new ObjectId, so shapes point at the converted records. Other values
                    // stay as they are.
                    var xElements = xDoc.Descendants().GetXElementsByAttribute("V");
                    var xCells = xElements.Select(x => new VisioCellXml(x));

                    foreach (var cellXml in xCells)
                    {
                        if (Guid.TryParse(cellXml.Value, out var guid) && ParentIdMapping.ContainsKey(guid))
                        {
                            cellXml.Value = ParentIdMapping[guid].ToString();
                        }
                    }

                    visioPackage.SaveXDocToPart(packagePart, xDoc);
                }

                // The document version cell is stamped with the running product version, whether
                // or not the Plan page was found.
                var xCell = visioPackage.GetVersionCell();
                xCell.Value = AppSettings.ProductVersion.ToString();
                visioPackage.SaveDocumentCell(xCell);

                // Page size, scales and margins are read from the page named Plan. If no such page
                // exists or it has no descendants, the drawing keeps whatever planPage the
                // transfer produced.
                var xPage = visioPackage.GetXMLFromPart(visioPackage.GetPages()).Descendants().GetXElementsByAttribute("Name", "Plan")
                    .FirstOrDefault()?.Descendants();

                if (!xPage.IsNullOrEmpty())
                {
                    using (var db = new DbRepository(dbFilePath))
                    {
                        // Reads the single document record inserted by
                        // TransferLegacyDataToLiteDbFile. Upsert writes it back with the plan page
                        // settings attached.
                        var data = db.Documents.First();

                        data.drawing.planPage = new PageOptionsData
                        {
                            width = (FxValue)xPage.GetVisCell("PageWidth").GetValueUnit(),
                            height = (FxValue)xPage.GetVisCell("PageHeight").GetValueUnit(),
                            pageScale = (FxValue)xPage.GetVisCell("PageScale").GetValueUnit(),
                            drawingScale = (FxValue)xPage.GetVisCell("DrawingScale").GetValueUnit(),
                            margins = new ThicknessFx
                            {
                                left = (FxValue)xPage.GetVisCell("PageLeftMargin").GetValueUnit(),
                                right = (FxValue)xPage.GetVisCell("PageRightMargin").GetValueUnit(),
                                bottom = (FxValue)xPage.GetVisCell("PageBottomMargin").GetValueUnit(),
                                top = (FxValue)xPage.GetVisCell("PageTopMargin").GetValueUnit()
                            }
                        };

                        db.Upsert(data);
                    }
                }

                // 2. Append scaffold data file to visio package
                visioPackage.AddScaffoldData(dbFilePath);

                // The package file is closed explicitly inside the using block, after the data
                // file has been added.
                visioPackage.PackageFile.Close();
            }

            // Cleanup temp files
            File.Delete(dbResult.Value);

            // The temporary LiteDB file is deleted only after AddScaffoldData has embedded it, so
            // the data now lives only inside the package.
            return Result.Ok(sourceFilePath).WithSuccess(newFilename);
        }

        /// <summary>
        /// The database name defaults to the Visio file name with the extension changed to addb. An
        /// existing file of that name in the Visio file's folder is deleted first. A failed
        /// extraction is returned as is.
        /// </summary>
        private static Result<string> ConvertToLiteDbFile(string visioFileName, string dbFileName = null)
        {
            if (dbFileName.IsNullOrEmpty())
            {
                dbFileName = Path.GetFileName(visioFileName);
            }

            dbFileName = Path.ChangeExtension(dbFileName, "addb");
            
            string dbPath = Path.Combine(Path.GetDirectoryName(visioFileName), dbFileName);
            
            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }

            var xResult = VisioHelper.ExtractDataFile(visioFileName);

            if (xResult.Failed)
            {
                return xResult;
            }

            // Only the file name is passed on. ConvertLegacyData places the database beside the
            // extracted legacy file, not necessarily beside the Visio file.
            return ConvertLegacyData(xResult.Value, dbFileName);
        }

        /// <summary>
        /// A missing legacy file throws FileNotFoundException rather than returning a failed
        /// Result. Any existing database with the target name in the legacy file's folder is
        /// deleted. Data that cannot be deserialized gives a failed Result.
        /// </summary>
        private static Result<string> ConvertLegacyData(string legacyDataFilePath, string dbFileName)
        {
            if (!File.Exists(legacyDataFilePath))
            {
                throw new FileNotFoundException();
            }

            dbFileName = Path.Combine(Path.GetDirectoryName(legacyDataFilePath), dbFileName);
            
            if (File.Exists(dbFileName))
            {
                File.Delete(dbFileName);
            }

            var xData = ScafDocData.DeserializeFromFile(legacyDataFilePath);

            if (xData == null)
            {
                return Result.Fail("Unable to read legacy scaffold drawing data");
            }

            // TransferLegacyDataToLiteDbFile only returns Ok, and its exceptions propagate. The
            // extracted legacy file is therefore deleted only after a transfer that did not throw.
            TransferLegacyDataToLiteDbFile(xData, dbFileName);

            // Clean up temporary file
            File.Delete(legacyDataFilePath);

            return Result.Ok(dbFileName);
        }

        /// <summary>
        /// Writes all converted records into the LiteDB file, in an order that lets later steps
        /// find what earlier steps registered. Part mods come before the BOM, so their parts act as
        /// exclusions there. The BOM comes before the model, so material ids can be resolved. The
        /// model and structures come before bays, so their ids can be looked up as parents.
        /// </summary>
        private static Result<string> TransferLegacyDataToLiteDbFile(ScafDocData oldData, string dbFilePath)
        {
            // Rebuild structure
            oldData.RebuildObjectGraph(oldData.ScafEntityDataList);

            // Both maps are emptied at the start, so ids left from an earlier conversion cannot be
            // matched against this drawing.
            ParentIdMapping.Clear();

            MaterialIdMapping.Clear();

            LiteDbManager.ConfigDatabase();

            using (var db = new DbRepository(dbFilePath))
            {
                var xScaffold = oldData.ScaffoldData.GetEntity<Scaffold>();

                // appVersion records the running product while createVersion keeps the legacy
                // version that saved the data. rebuild and upgradeActions mark the document for
                // further processing.
                var data = new DocumentData
                {
                    appVersion = AppSettings.ProductVersion.ToString(),
                    createdOn = xScaffold.StartDate,
                    description = xScaffold.Description,
                    rebuild = true,
                    buildQuantity = xScaffold.BuildQty,
                    customer = xScaffold.CustomerName,
                    location = xScaffold.Location,
                    project = xScaffold.ProjectName,
                    contractNo = xScaffold.ContractNo,
                    orderNo = xScaffold.PoWoNo,
                    tagNo = xScaffold.TagNo,
                    notes = xScaffold.Notes,
                    upgradeActions = UpgradeActions.Drawing,
                    createVersion = oldData.AppVersion
                };
                
                data.drawing = new DrawingData
                {
                    visioFilePath = xScaffold.VisioFilePath,
                    lastWriteTime = xScaffold.VisioFileLastSaved,
                    transform = new TransformData()
                };

                var xModel = oldData.ModelDataList.FirstOrDefault().GetEntity<ScafModel>();

                // Convert MetricsGroup/MetricsQuantityData
                if (xScaffold.Options != null)
                {
                    //Custom Exclusion Parts
                    if (xScaffold.Options._PartMods?._FeatureMods != null &&
                        !xScaffold.Options._PartMods._FeatureMods.IsNullOrEmpty())
                    {
                        // Builds one profile under the document profile name. It holds a
                        // FeaturePartModsData for each legacy feature, each listing its parts with
                        // part number, description and quantity. The profile is inserted before
                        // ConvertBom runs, because ConvertBom reads the first profile as its
                        // exclusion list.
                        var data1 = new PartModsProfileData
                        {
                            id = ObjectId.NewObjectId(),
                            name = PartModsProfile.DocumentProfileName,
                            featurePartMods = new List<FeaturePartModsData>()
                        };

                        foreach (var item in xScaffold.Options._PartMods._FeatureMods)
                        {
                            var featurePartModsData = new FeaturePartModsData
                            {
                                featureType = (DesignFeature?)item._FeautreType,
                                partMods = new List<PartModData>()
                            };

                            foreach (var xMod in item._Parts)
                            {
                                featurePartModsData.partMods.Add(new PartModData
                                {
                                    partNo = xMod.PartNo,
                                    description = xMod.Description,
                                    quantity = xMod.Quantity
                                });
                            }

                            data1.featurePartMods.Add(featurePartModsData);
                        }

                        db.Insert(data1);
                    }

                    //Metrics Units
                    if (!xScaffold.Options._ScafUnits.IsNullOrEmpty())
                    {
                        foreach (var item in xScaffold.Options._ScafUnits)
                        {
                            // Each legacy metrics unit becomes one record with a fresh id. Its
                            // limits go through ConvertTopLimit and ConvertBaseLimit.
                            var data1 = new MetricsQuantityData
                            {
                                id = ObjectId.NewObjectId(),
                                name = item._UnitName,
                                unitType = item._UnitType,
                                metricsType = (MetricsQuantityType?) item._UnitBaseType,
                                bayType = (MetricsBayTypes?) item._BayTypeFilter,
                                export = item._Export,
                                topLimit = item._TopLimit.ConvertTopLimit(),
                                baseLimit = item._BaseLimit.ConvertBaseLimit(),
                                description = item._Description,
                                unitSymbol = item._UnitSymbol,
                                userAdded = item._UserDefined,
                                unitValue = item._UnitValue
                            };

                            // baseValue is computed only when a unit symbol exists. The unit
                            // value, or zero when absent, is converted from that symbol and then
                            // passed through Fix.
                            if (!data1.unitSymbol.IsNullOrEmpty())
                            {
                                data1.baseValue =
                                    data1.unitValue.GetValueOrDefault().ConvertFrom(data1.unitSymbol).Fix();
                            }

                            db.Insert(data1);
                        }
                    }
                }

                // 2. Save bom to db collection
                ConvertBom(oldData.BomDataList.ToList(), db);

                data.conceptModel = ConvertModel(xModel);

                // The scaffold system starts from a clone of the model's system options. The unit
                // system and manufacturer are then set on that clone.
                data.scaffoldSystem = new ScaffoldSystemData
                {
                    systemOptions = (SystemOptionsData) data.conceptModel.systemOptions.Clone()
                };

                // Convert Unit Options
                var xData = data.scaffoldSystem.systemOptions;

                xData.unitOptions = new UnitOptionsData
                {
                    unitSystem = (UnitSystem?) xScaffold.dbUnitSystem
                };

                // If the system has no manufacturer and the model's options have one, the model's
                // manufacturer is used.
                if (data.scaffoldSystem.manufacturer.IsNullOrEmpty() && !xModel.Options.Manufacturer.IsNullOrEmpty())
                {
                    data.scaffoldSystem.systemOptions.manufacturer = xModel.Options.Manufacturer;
                }

                // A manufacturer text that parses as an eScafSystemID name is a system id rather
                // than a maker, and is cleared to null.
                if (data.scaffoldSystem.systemOptions.manufacturer != null)
                {
                    // Clean up manufacturer from older versions of the drawing
                    if (data.scaffoldSystem.systemOptions.manufacturer.NullEnumParse<eScafSystemID>() != null)
                    {
                        data.scaffoldSystem.systemOptions.manufacturer = null;
                    }
                }

                // 1. Save model data to LiteDB
                db.Insert(data.conceptModel);

                // The assembly gets only an empty transform. It is inserted before the document,
                // which is inserted after both it and the concept model.
                data.assembly = new AssemblyData
                {
                    transform = new TransformData()
                };
                
                db.Insert(data.assembly);

                db.Insert(data);

                // 3. Save structures ( remove all children from collection )

                var xData2 = oldData.ElementDataList
                    .Where(x => x.TypeName == nameof(ScafStructure) || x.BaseTypeName == nameof(ScafStructure)).ToList();

                // Each pass picks the first structure that has a ParentID, or else the first
                // remaining one, converts it and removes it, until none are left. ConvertStructure
                // registers each new id, so structures converted later can resolve their parent
                // ids.
                while (!xData2.IsNullOrEmpty())
                {
                    var parent = xData2.GetFirstOrDefault(x => x.ParentID.HasValue) ?? xData2.GetFirst();

                    var stru = ConvertStructure(parent);

                    if (stru != null)
                        db.Insert(stru);

                    xData2.Remove(parent);
                }

                // 4. Save other types ( remove elements from collection )
                xData2 = oldData.ElementDataList
                    .Where(x => x.TypeName == nameof(ScafBay) || x.BaseTypeName == nameof(ScafBay)).ToList();

                while (!xData2.IsNullOrEmpty())
                {
                    // The first test matches any bay that is not a bracket bay, so every ordinary
                    // bay is converted before any bracket bay. The later fallbacks only choose
                    // among bracket bays, preferring those under a structure and then those with
                    // no parent. The ids of ordinary bays are therefore already mapped when
                    // bracket bays look up their parent bay.
                    var next = xData2.GetFirst(x => x.TypeName != nameof(ScafBracketBay)) ??
                               xData2.GetFirst(x => x.Parent?.BaseTypeName == nameof(ScafStructure)) ??
                               xData2.GetFirst(x => x.ParentID.IsNullOrEmpty()) ?? xData2.GetFirst();

                    var bayData = ConvertBay(next);

                    if (bayData != null)
                    {
                        // Children are collected from the rebuilt graph and sorted by legacy type
                        // into verticals, levels and ladder runs. Each child is converted with the
                        // matching extension method.
                        bayData.verticals = new List<BayVerticalData>();
                        bayData.levels = new List<BayLevelData>();
                        bayData.ladderRuns = new List<LadderRunData>();

                        var children = oldData.GetChildren(next);

                        foreach (var item in children.Where(x => x.TypeName == nameof(ScafVertical) || x.BaseTypeName == nameof(ScafVertical))
                            .ToList())
                        {
                            var child = item.ConvertBayVertical();

                            bayData.verticals.Add(child);
                        }

                        foreach (var item in children
                            .Where(x => x.TypeName == nameof(ScafBayLevel) || x.BaseTypeName == nameof(ScafBayLevel)).ToList())
                        {
                            var child = item.ConvertBayLevel();

                            bayData.levels.Add(child);
                        }

                        foreach (var bayLevel in bayData.levels)
                        {
                            // Level order z comes from the legacy level index, so the level with z
                            // equal to count - 1 is the highest index. If that level has exactly
                            // one node, numNodes is cleared to null. For example, with 4 levels,
                            // the level of index 3 with numNodes 1 gets null.
                            if (bayLevel.transform?.order?.z == bayData.levels.Count() - 1 &&
                                bayLevel.levelOptions.numNodes == 1)
                            {
                                bayLevel.levelOptions.numNodes = null;
                            }
                        }

                        foreach (var item in children
                            .Where(x => x.TypeName == nameof(ScafLadderRun) || x.BaseTypeName == nameof(ScafLadderRun)).ToList())
                        {
                            var child = item.ConvertLadderRun();

                            bayData.ladderRuns.Add(child);
                        }

                        // A bay hosted on a bay level takes as parentId the new id of the bay that
                        // owns that level. The value is null when that bay has no entry in
                        // ParentIdMapping.
                        if (next.Parent?.TypeName == nameof(ScafBayLevel))
                        {
                            var parent = next.Parent.Parent;

                            if (parent != null && parent.TypeName == nameof(ScafBay))
                            {
                                bayData.parentId = ParentIdMapping.GetValueOrDefault(parent.ID.GetValueOrDefault());
                            }
                        }

                        db.Insert(bayData);
                    }

                    xData2.Remove(next);
                }
            }

            return Result.Ok(dbFilePath);
        }

        /// <summary>
        /// Only items that carry material JSON are handled. Each is matched to an existing material
        /// by its old ID or mapped into a new MaterialData. A material is added to the list and to
        /// MaterialIdMapping once per old ID, and the first mapping for an ID is kept. The
        /// collected materials are inserted together at the end.
        /// </summary>
        private static void ConvertBom(IEnumerable<ScafEntityData> bomItems, DbRepository db)
        {
            var materials = new List<MaterialData>();

            var profile = db.PartModsProfiles.FirstOrDefault();

            var exclusions = profile?.featurePartMods?.SelectMany(x => x.partMods);

            foreach (var item in bomItems)
            {
                MaterialData mat;

                if (!item.MaterialData.IsNullOrEmpty())
                {
                    var xMat = JsonHelper.Deserialize<x_Material>(item.MaterialData);

                    mat = Material.Fetch(x => x.oldId == xMat.ID)
                        ?.Entity ?? MaterialConverter.MapMaterialFromOldObject(xMat);

                    if (!materials.Any(x => x.oldId == mat.oldId))
                    {
                        materials.Add(mat);

                        if (!MaterialIdMapping.ContainsKey(xMat.ID))
                        {
                            MaterialIdMapping.Add(xMat.ID, mat.id);
                        }
                    }
                }
                else
                {
                    continue;
                }

                var bom = item.GetEntity<BomItem>();

                // A quantity record is written only for items with an added quantity whose part
                // number is not in the part mods exclusions. The record is marked userAdded when
                // the run quantity is null or zero.
                if (bom.dbAddQty.HasValue && mat != null)
                {
                    if (exclusions.IsNullOrEmpty() || !exclusions.Any(x => x.partNo.IsEqual(mat.partNo, true, true)))
                    {
                        var record = new MaterialQuantityData
                        {
                            id = ObjectId.NewObjectId(),
                            materialId = mat.id,
                            quantityMod = bom.dbAddQty
                        };

                        if (bom.dbRunQty.IsNullOrZero())
                        {
                            record.userAdded = true;
                        }

                        db.Database.GetCollection<MaterialQuantityData>().Insert(record);
                    }
                }
            }

            if (!materials.IsNullOrEmpty())
                db.Database.GetCollection<MaterialData>().Insert(materials);
        }

        /// <summary>
        /// Converts the legacy model and registers its id, so structures and bays can resolve
        /// modelId. systemType is derived from the system id flags.
        /// </summary>
        private static ConceptModelData ConvertModel(ScafModel xModel)
        {
            var data = new ConceptModelData
            {
                id = ObjectId.NewObjectId(),
                transform = xModel.Transform.ConvertTransform(),
                groupTag = xModel.GroupID.ToString(),
                visibility = xModel.Invisible ? HideFlags.Selection | HideFlags.View | HideFlags.Output : HideFlags.None,
                systemOptions = xModel.Options.ConvertOptions()
            };

            data.systemOptions.systemType = ConvertSystemType(xModel.ScafSysId);

            if (data.systemOptions?.verticalOptions?.nodeOptions != null)
            {
                // A missing node type is filled from a defined system id: Ringlock gives Ringlock,
                // Frame gives Plank, Cuplock gives Cuplock, and any other value, including
                // combined flags, gives Other. A node type already set in the options is kept.
                if (xModel.ScafSysId != eScafSystemID.Undefined &&
                    !data.systemOptions.verticalOptions.nodeOptions.nodeType.HasValue)
                {
                    data.systemOptions.verticalOptions.nodeOptions.nodeType = xModel.ScafSysId switch
                    {
                        eScafSystemID.Ringlock => VerticalNodeTypes.Ringlock,
                        eScafSystemID.Frame => VerticalNodeTypes.Plank,
                        eScafSystemID.Cuplock => VerticalNodeTypes.Cuplock,
                        _ => VerticalNodeTypes.Other
                    };
                }
            }

            AddParentIdPair(xModel.ID, data.id);

            return data;
        }

        /// <summary>
        /// The first new id recorded for a legacy Guid is kept, and later calls with the same Guid
        /// are ignored.
        /// </summary>
        private static void AddParentIdPair(Guid oldId, ObjectId newId)
        {
            if (!ParentIdMapping.ContainsKey(oldId))
            {
                ParentIdMapping.Add(oldId, newId);
            }
        }

        /// <summary>
        /// Converts one legacy structure. The entity's placement overrides the placement in its
        /// transform layout. A missing structure type is taken from the legacy type name, with
        /// unrecognized names becoming Other.
        /// </summary>
        private static StructureData ConvertStructure(ScafEntityData xdata)
        {
            if (xdata is null)
                return null;

            var xEntity = xdata.GetEntity<ScafStructure>();

            var data = new StructureData()
            {
                id = ObjectId.NewObjectId(),
                transform = xEntity.Transform.ConvertTransform(),
                groupTag = xEntity.GroupID.ToString(),
                visibility = xEntity.Invisible ? HideFlags.Selection | HideFlags.View | HideFlags.Output : HideFlags.None,
                structureType = (StructureType?) xEntity.Options.StructureType,
                planShapeId = xEntity.PlanShapeId?.ToString(),
                active = !xEntity.Skip,
                systemOptions = xEntity.Options.ConvertOptions()
            };

            data.transform.layout = data.transform.layout
                .WithPlacement(ConvertPlacement(xEntity.Placement));

            if (!data.structureType.HasValue)
            {
                data.structureType = xdata.TypeName switch
                {
                    nameof(ScafRectangular) => StructureType.Rectangular,
                    nameof(ScafRound) => StructureType.Round,
                    nameof(ScafStairTower) => StructureType.StairTower,
                    nameof(ScafBoiler) => StructureType.Boiler,
                    _ => StructureType.Other
                };
            }
            
            var xStr = xdata.GetEntity<ScafStairTower>();

            // For a stair tower, the entity's own stair fields overwrite what the options
            // converter produced. Landing bay widths become rest-bay bearers only when present.
            if (xStr != null && data.systemOptions.stairOptions != null)
            {
                data.systemOptions.stairOptions.stepDownBracket = xStr.dbAddStepDownBracket;
                data.systemOptions.stairOptions.useStairUnit = xStr.dbUseStairUnit;
                data.systemOptions.stairOptions.halfPlanked = xStr.HalfBayPlanked;
                data.systemOptions.stairOptions.landingSides = (LayoutSides) xStr.LandingSides;
                data.systemOptions.stairOptions.landingType1 = (StairLandingType?)xStr.LeftLandingType;
                data.systemOptions.stairOptions.landingType2 = (StairLandingType?)xStr.RightLandingType;
                data.systemOptions.stairOptions.stairTowerType = (StairTowerType?)xStr.StairTowerType;
                data.systemOptions.stairOptions.stairSupportType = (Materials.StairSupportType?)xStr.StairSupportType;
                data.systemOptions.stairOptions.innerHandrailType = (StairHandrailType?)xStr.StairInHandrailType;
                data.systemOptions.stairOptions.outerHandrailType = (StairHandrailType?)xStr.StairOutHandrailType;
                data.systemOptions.stairOptions.stairArrangement = (StairwayArrangement?)xStr.StairArrangement;
                data.systemOptions.stairOptions.builtInRestDeck = (LayoutPosition?)xStr.BuiltInRestDeck;
                data.systemOptions.stairOptions.inBayRestDeck = (LayoutPosition?)xStr.InBayRestDeck;
                data.systemOptions.stairOptions.stairWidth = xStr.StairwayWidth.ToFxValue();
                data.systemOptions.stairOptions.stairBayRunner = new HorizontalOptionsData
                    {baySize = xStr.StairwayBayLength.ToFxValue()};
                data.systemOptions.stairOptions.stairBayBearer = new HorizontalOptionsData
                    {baySize = xStr.StairwayBayWidth.ToFxValue()};
                data.systemOptions.stairOptions.stairGuardrails = xStr.NumStairGuardrails;
                data.systemOptions.stairOptions.stairHeight = xStr.StairLevelHeight.ToFxValue();

                if (xStr.LeftLandingBayWidth.HasValue)
                {
                    data.systemOptions.stairOptions.leftRestBayBearer = new HorizontalOptionsData
                        {baySize = xStr.LeftLandingBayWidth.ToFxValue()};
                }

                if (xStr.RightLandingBayWidth.HasValue)
                {
                    data.systemOptions.stairOptions.rightRestBayBearer = new HorizontalOptionsData
                        {baySize = xStr.RightLandingBayWidth.ToFxValue()};
                }


                // The stairway material is linked only when the BOM mapped its ID. The id of the
                // library material is preferred over the mapped one. The material's height fills
                // stairHeight only if the tower's own height converted to null.
                if (!xStr.StairwayID.IsNullOrEmpty() && MaterialIdMapping.ContainsKey(xStr.StairwayID))
                {
                    var mat = Material.Fetch(x => x.oldId == xStr.StairwayID);

                    var id = mat?.Id ?? MaterialIdMapping[xStr.StairwayID];

                    data.systemOptions.stairOptions.stairMaterialIds =
                        new Dictionary<StairComponent, MaterialInfo>
                        {
                            {
                                StairComponent.Stairway,
                                new MaterialInfo
                                {
                                    Id = id
                                }
                            }
                        };
                    
                    if (mat is not null && data.systemOptions.stairOptions.stairHeight == null)
                    {
                        data.systemOptions.stairOptions.stairHeight = mat.Height;
                    }
                }
            }

            // The structure's id is registered before its sides are built, which use data.id as
            // parentId.
            Converters.AddParentIdPair(xEntity.ID, data.id);

            data.sides = new List<BaySideData>();

            // The Center side setting becomes the layout's side options and produces no side
            // record. Every other side becomes a BaySideData whose layout holds only its sides.
            // The eSide key is cast by number to LayoutSides. active is the negation of IsSkipped,
            // and null stays null.
            foreach (var panel in xEntity.Options.SideSettings)
            {
                var sideData = panel.Value.ConvertOptions();
                sideData.baySide = (LayoutSides) panel.Key;

                if (panel.Key == eSide.Center)
                {
                    data.systemOptions.bayLayoutOptions.sideOptions = sideData;
                    continue;
                }

                var side = new BaySideData
                {
                    id = ObjectId.NewObjectId(),
                    transform = new TransformData
                    {
                        layout = new TransformLayout
                        {
                            Sides = sideData.baySide
                        }
                    },
                    sideOptions = sideData,
                    active = panel.Value.IsSkipped == null ? (bool?) null : !(bool) panel.Value.IsSkipped,
                    groupTag = panel.Value._GroupTag,
                    parentId = data.id,
                    visibility = panel.Value.Invisible3D == true
                        ? HideFlags.Selection | HideFlags.View | HideFlags.Output
                        : HideFlags.None
                };

                data.sides.Add(side);
            }
            
            // structureId and parentId both take the mapped id of the parent element. They are
            // null when that parent was not converted earlier in the loop.
            if (!xEntity.ParentElementID.IsNullOrEmpty())
            {
                data.structureId = data.parentId =
                    ParentIdMapping.GetValueOrNull(xEntity.ParentElementID.GetValueOrDefault());
            }

            if (!xEntity.ModelID.IsNullOrEmpty())
            {
                data.modelId = ParentIdMapping.GetValueOrNull(xEntity.ModelID.GetValueOrDefault());
            }

            return data;
        }

        /// <summary>
        /// Reads the entity as its concrete legacy type, chosen by type name, so connection and
        /// bracket bay fields are available below. The result is then handled as a ScafBay.
        /// </summary>
        private static BayData ConvertBay(ScafEntityData xdata)
        {
            if (xdata is null)
                return null;

            var xEntity = xdata.TypeName switch
            {
                nameof(ScafConnectBay) => xdata.GetEntity<ScafConnectBay>() as ScafBay,
                nameof(ScafBracketBay) => xdata.GetEntity<ScafBracketBay>() as ScafBay,
                _ => xdata.GetEntity<ScafBay>()
            };
            
            var data = new BayData
            {
                id = ObjectId.NewObjectId(),
                number = xEntity.Index,
                transform = xEntity.Transform.ConvertTransform(),
                groupTag = xEntity.GroupID.ToString(),
                visibility = xEntity.Invisible ? HideFlags.Selection | HideFlags.View | HideFlags.Output : HideFlags.None,
                bayType = (BayType) xEntity.BayType,
                planShapeId = xEntity.PlanShapeId?.ToString(),
                active = !xEntity.Skip,
                systemOptions = xEntity.Options.ConvertOptions(),
                addLadders = xEntity.HasLadders
            };

            // Each excluded metrics unit is cast to MetricsQuantityType. An item whose cast throws
            // is skipped without stopping the loop.
            if (!xEntity.ExcludedScafUnits.IsNullOrEmpty())
            {
                data.excludedMetrics = new List<MetricsQuantityType>();

                foreach (var item in xEntity.ExcludedScafUnits)
                {
                    try
                    {
                        data.excludedMetrics.Add((MetricsQuantityType) item);
                    }
                    catch
                    {
                    }
                }
            }

            // The concrete type overrides the cast bayType. A bracket bay also records its
            // supporting level index from its parent level, the node it attaches at, and the side
            // it connects to.
            switch (xEntity)
            {
                case ScafConnectBay _:
                    data.bayType = BayType.ConnectionBay;
                    break;

                case ScafBracketBay bracketBay:
                    data.bayType = BayType.BracketBay;
                    data.supportLevelIndex = xdata.Parent?.GetEntity<ScafBayLevel>().Index;
                    data.supportNodeOffset = bracketBay.AttachedNodeIndex;
                    data.supportSide = (LayoutSides) bracketBay.ConnectedSide;
                    break;
            }

            Converters.AddParentIdPair(xEntity.ID, data.id);

            // Assign sides
            data.sides = new List<BaySideData>();

            // Same side handling as for structures, except that each side keeps its own converted
            // transform instead of a layout built from the side key.
            foreach (var panel in xEntity.Options.SideSettings)
            {
                var sideData = panel.Value.ConvertOptions();
                sideData.baySide = (LayoutSides) panel.Key;

                if (panel.Key == eSide.Center)
                {
                    data.systemOptions.bayLayoutOptions.sideOptions = sideData;
                    continue;
                }

                var side = new BaySideData
                {
                    id = ObjectId.NewObjectId(),
                    transform = panel.Value.Transform.ConvertTransform(),
                    sideOptions = sideData,
                    active = panel.Value.IsSkipped == null ? (bool?) null : !(bool) panel.Value.IsSkipped,
                    groupTag = panel.Value._GroupTag,
                    parentId = data.id,
                    visibility = panel.Value.Invisible3D == true
                        ? HideFlags.Selection | HideFlags.View | HideFlags.Output
                        : HideFlags.None
                };

                data.sides.Add(side);
            }

            // structureId is set only when the parent element has a mapped id. A parent that is
            // missing or not yet mapped leaves structureId unset.
            if (!xEntity.ParentElementID.IsNullOrEmpty() && 
                Converters.ParentIdMapping.GetValueOrNull(xEntity.ParentElementID.GetValueOrDefault()) != null)
            {
                data.structureId =
                    Converters.ParentIdMapping.GetValueOrNull(xEntity.ParentElementID.GetValueOrDefault());
            }

            if (!xEntity.ModelID.IsNullOrEmpty())
            {
                data.modelId = Converters.ParentIdMapping.GetValueOrNull(xEntity.ModelID.GetValueOrDefault());
            }
            
            return data;
        }

        /// <summary>
        /// Converts one vertical. When a plan side is present, the layout from ConvertTransform is
        /// replaced by a layout that holds only the matching corner. parentId is resolved from the
        /// map.
        /// </summary>
        private static BayVerticalData ConvertBayVertical(this ScafEntityData xdata)
        {
            if (xdata is null)
                return null;

            var xEntity = xdata.GetEntity<ScafVertical>();

            var data = new BayVerticalData
            {
                id = ObjectId.NewObjectId(),
                transform = xEntity.Transform.ConvertTransform(),
                groupTag = xEntity.GroupID.ToString(),
                visibility = xEntity.Invisible ? HideFlags.Selection | HideFlags.View | HideFlags.Output : HideFlags.None,
                active = !xEntity.Skip,
                verticalOptions = xEntity.Options.ConvertOptions()
            };

            if (xEntity.Transform.PlanSide.HasValue)
            {
                data.transform.layout = new TransformLayout
                {
                    Corners = ConvertLayoutCorner(xEntity.Transform.PlanSide.Value.ToCorners())
                };
            }

            if (!xEntity.ParentElementID.IsNullOrEmpty())
            {
                data.parentId = Converters.ParentIdMapping.GetValueOrNull(xEntity.ParentElementID.GetValueOrDefault());
            }

            return data;
        }

        /// <summary>
        /// Converts one bay level. The order is reset to hold only z = the legacy index, and
        /// TransferLegacyDataToLiteDbFile reads that value to find the top level.
        /// </summary>
        private static BayLevelData ConvertBayLevel(this ScafEntityData xdata)
        {
            if (xdata is null)
                return null;

            var xEntity = xdata.GetEntity<ScafBayLevel>();

            var data = new BayLevelData
            {
                id = ObjectId.NewObjectId(),
                transform = xEntity.Transform.ConvertTransform(),
                groupTag = xEntity.GroupID.ToString(),
                visibility = xEntity.Invisible ? HideFlags.Selection | HideFlags.View | HideFlags.Output : HideFlags.None,
                active = !xEntity.Skip,
                levelOptions = xEntity.Options.ConvertOptions()
            };

            data.transform.order = new ValueSet3<double>(null, null, xEntity.Index);

            data.sides = new List<BaySideData>();

            foreach (var panel in xEntity.Options.SideSettings)
            {
                var sideData = panel.Value.ConvertOptions();
                sideData.baySide = (LayoutSides) panel.Key;

                if (panel.Key == eSide.Center)
                {
                    data.levelOptions.sideOptions = sideData;
                    continue;
                }
                
                // Match Side Railing options for Flat and Sloping guards, for level sides assigned earliers from bays and structures
                if (sideData.sideBracket == true)
                {
                    sideData.toeBoard = sideData.guardrail;
                }

                var side = new BaySideData
                {
                    id = ObjectId.NewObjectId(),
                    transform = panel.Value.Transform.ConvertTransform(),
                    sideOptions = sideData,
                    active = panel.Value.IsSkipped == null ? (bool?) null : !(bool) panel.Value.IsSkipped,
                    groupTag = panel.Value._GroupTag,
                    parentId = data.id,
                    visibility = panel.Value.Invisible3D == true
                        ? HideFlags.Selection | HideFlags.View | HideFlags.Output
                        : HideFlags.None
                };

                data.sides.Add(side);
            }

            if (!xEntity.ParentElementID.IsNullOrEmpty())
            {
                data.parentId = Converters.ParentIdMapping.GetValueOrNull(xEntity.ParentElementID.GetValueOrDefault());
            }

            return data;
        }

        /// <summary>
        /// Converts one ladder run, with its options going through the LadderRunOptions overload.
        /// parentId comes from the map and is null when the parent is unmapped.
        /// </summary>
        private static LadderRunData ConvertLadderRun(this ScafEntityData xdata)
        {
            if (xdata is null)
                return null;

            var xEntity = xdata.GetEntity<ScafLadderRun>();

            var data = new LadderRunData()
            {
                id = ObjectId.NewObjectId(),
                transform = xEntity.Transform.ConvertTransform(),
                groupTag = xEntity.GroupID.ToString(),
                visibility = xEntity.Invisible ? HideFlags.Selection | HideFlags.View | HideFlags.Output : HideFlags.None,
                active = !xEntity.Skip,
                ladderOptions = xEntity.Options.ConvertOptions()
            };

            if (!xEntity.ParentElementID.IsNullOrEmpty())
            {
                data.parentId = Converters.ParentIdMapping.GetValueOrNull(xEntity.ParentElementID.GetValueOrDefault());
            }

            return data;
        }
        
        #endregion
    }
}
