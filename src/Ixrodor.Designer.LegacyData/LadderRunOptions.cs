using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    ///   Option containing data for the ladder run and its direct childrens
    /// </summary>
    /// <seealso cref="BaseEntityOptions" />
    [DataContract]
    public class LadderRunOptions : BaseEntityOptions
    {
        #region Fields

        /// <summary>
        /// Ladder Type
        /// </summary>
        [DataMember]
        public eLadderType? _LadderType;

        /// <summary>
        /// Ladder material used.
        /// </summary>
        [DataMember]
        public eLadderMaterial? _LadderMaterialType;

        /// <summary>
        /// landing spacing used in landing ladders.
        /// </summary>
        [DataMember]
        public eVerticalSpacing? _LandingSpacing;

        /// <summary>
        /// The ver support tube
        /// </summary>
        [DataMember]
        public Boolean? _VerSupportTube;

        /// <summary>
        /// The hor support tubes
        /// </summary>
        [DataMember]
        public Boolean? _HorSupportTubes;

        /// <summary>
        /// Place above other ladders.
        /// </summary>
        [DataMember]
        public Boolean? _StackedInLine;

        /// <summary>
        /// Customized by designer.
        /// </summary>
        [DataMember]
        public Boolean? _Customized;

        /// <summary>
        /// Cage ladder or multipurpose ladder.
        /// </summary>
        [DataMember]
        public eLadderCageType? _LadderCageType;

        /// <summary>
        /// Ladder run configuration.
        /// </summary>
        [DataMember]
        public eLadderRunConfig? _LadderRunConfig;

        /// <summary>
        /// Top level control
        /// </summary>
        [DataMember]
        public Int32? _TopLevel;

        /// <summary>
        /// Start Level control
        /// </summary>
        [DataMember]
        public Int32? _StartLevel;

        /// <summary>
        /// Number of ladder brackets to be used on ladder staging
        /// </summary>
        [DataMember]
        public Int32? _NumLadderBracket;

        /// <summary>
        /// Use brackets on ladder landings
        /// </summary>
        [DataMember]
        public Boolean? _SideBracketLanding;

        /// <summary>
        /// Ladder bracket size
        /// </summary>
        [DataMember]
        public Double? _SideBracketSize;

        /// <summary>
        /// Incline angle of ladder, if material type ladder is inclined .
        /// </summary>
        [DataMember]
        public Double? _InclineAngle;

        /// <summary>
        /// The deck access options for ladder run
        /// </summary>
        [DataMember]
        public DeckAccessOptions _DeckAccessOptions;

        /// <summary>
        /// The ladder cage start height
        /// </summary>
        [DataMember]
        public Double? _LadderCageStartHeight;

        /// <summary>
        /// The ladder cage gap.
        /// </summary>
        [DataMember]
        public Double? _LadderCageGap;

        /// <summary>
        /// The ground start offset.
        /// </summary>
        [DataMember]
        public Double? _GroundStartOffset;

        /// <summary>
        /// The deck start offset.
        /// </summary>
        [DataMember]
        public Double? _DeckStartOffset;

        /// <summary>
        /// Start of ladder test
        /// </summary>
        [DataMember]
        public Double? _AboveDeckDist;

        /// <summary>
        /// Not a DataMember, so parent options are never serialized. The field stays null until the
        /// ParentOptions getter creates a list.
        /// </summary>
        private List<LadderRunOptions> parentOptions;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the parent options.
        /// </summary>
        /// <value>
        /// The parent options.
        /// </value>
        public List<LadderRunOptions> ParentOptions
        {
            get
            {
                // Creates and stores an empty list on first read, so this getter never returns
                // null. Assigning null only resets it until the next read.
                return parentOptions ?? (parentOptions = new List<LadderRunOptions>());
            }
            set
            {
                parentOptions = value;
            }
        }
        /// <summary>
        /// The deck exit options.
        /// </summary>
        /// <value>
        /// The deck exit options.
        /// </value>
        public DeckAccessOptions DeckAccessOptions
        {
            get
            {
                // Can return null. Use GetDeckAccessOptions when an instance is required.
                return _DeckAccessOptions;
            }
            set
            {
                _DeckAccessOptions = value;
            }
        }

        /// <summary>
        /// The incline angle of the ladder.
        /// </summary>
        /// <value>
        /// The incline angle.
        /// </value>
        public Double? InclineAngle
        {
            get
            {
                return _InclineAngle;
            }
            set
            {
                _InclineAngle = value;
            }
        }

        /// <summary>
        /// Needs a side bracket above landing level
        /// </summary>
        /// <value>
        ///   <c>true</c> if [side bracket landing]; otherwise, <c>false</c>.
        /// </value>
        public Boolean? SideBracketLanding
        {
            get
            {
                return _SideBracketLanding;
            }
            set
            {
                _SideBracketLanding = value;
            }
        }

        /// <summary>
        /// Side bracket size
        /// </summary>
        /// <value>
        /// The size of the side bracket.
        /// </value>
        public Double? SideBracketSize
        {
            get
            {
                return _SideBracketSize;
            }
            set
            {
                _SideBracketSize = value;
            }
        }

        /// <summary>
        /// Num ladder brackets to be added
        /// </summary>
        /// <value>
        /// The number ladder brackets.
        /// </value>
        public Int32? NumLadderBrackets
        {
            get
            {
                return _NumLadderBracket;
            }
            set
            {
                _NumLadderBracket = value;
            }
        }

        /// <summary>
        /// The ladder type either inclined or vertical.
        /// </summary>
        /// <value>
        /// The type of the ladder.
        /// </value>
        public eLadderType? LadderType
        {
            get
            {
                return _LadderType;
            }
            set
            {
                _LadderType = value;
            }
        }

        /// <summary>
        /// Ladder material used
        /// </summary>
        /// <value>
        /// The type of the ladder material.
        /// </value>
        public eLadderMaterial? LadderMaterialType
        {
            get
            {
                return _LadderMaterialType;
            }
            set
            {
                _LadderMaterialType = value;
            }
        }

        /// <summary>
        /// start of ladder
        /// </summary>
        /// <value>
        /// The start level.
        /// </value>
        public Int32? StartLevel
        {
            get
            {
                return _StartLevel;
            }
            set
            {
                _StartLevel = value;
            }
        }

        /// <summary>
        /// Top level of ladder
        /// </summary>
        /// <value>
        /// The top level.
        /// </value>
        public Int32? TopLevel
        {
            get
            {
                return _TopLevel;
            }
            set
            {
                _TopLevel = value;
            }
        }

        /// <summary>
        ///  The ladder run configuration as laders, stairs, etc...
        /// </summary>
        /// <value>
        /// The ladder run configuration.
        /// </value>
        public eLadderRunConfig? LadderRunConfig
        {
            get
            {
                return _LadderRunConfig;
            }
            set
            {
                _LadderRunConfig = value;
            }
        }

        /// <summary>
        ///  Type of ladder
        /// </summary>
        /// <value>
        /// The type of the ladder cage.
        /// </value>
        public eLadderCageType? LadderCageType
        {
            get
            {
                return _LadderCageType;
            }
            set
            {
                _LadderCageType = value;
            }
        }

        /// <summary>
        /// Ladder cage logic start height.
        /// </summary>
        /// <value>
        /// The height of the ladder cage start.
        /// </value>
        public Double? LadderCageStartHeight
        {
            get
            {
                return _LadderCageStartHeight;
            }
            set
            {
                _LadderCageStartHeight = value;
            }
        }

        /// <summary>
        /// Ladder cage logic gap height
        /// </summary>
        /// <value>
        /// The ladder cage gap.
        /// </value>
        public Double? LadderCageGap
        {
            get
            {
                return _LadderCageGap;
            }
            set
            {
                _LadderCageGap = value;
            }
        }

        /// <summary>
        /// Start of ladder relative to ground level
        /// </summary>
        /// <value>
        /// The ground start offset.
        /// </value>
        public Double? GroundStartOffset
        {
            get
            {
                return _GroundStartOffset;
            }
            set
            {
                _GroundStartOffset = value;
            }
        }

        /// <summary>
        /// Start of ladder relesative to deck
        /// </summary>
        /// <value>
        /// The deck start offset.
        /// </value>
        public Double? DeckStartOffset
        {
            get
            {
                return _DeckStartOffset;
            }
            set
            {
                _DeckStartOffset = value;
            }
        }

        /// <summary>
        /// The above deck dist.
        /// </summary>
        /// <value>
        /// The above deck dist.
        /// </value>
        public Double? AboveDeckDist
        {
            get
            {
                return _AboveDeckDist;
            }
            set
            {
                _AboveDeckDist = value;
            }
        }

        /// <summary>
        /// Ladder with Horizontal Support Tubes
        /// </summary>
        /// <value>
        ///   <c>true</c> if [add hor support tubes]; otherwise, <c>false</c>.
        /// </value>
        public Boolean? AddHorSupportTubes
        {
            get
            {
                return _HorSupportTubes;
            }
            set
            {
                _HorSupportTubes = value;
            }
        }

        /// <summary>
        /// Ladder with Vertical Support Tubes
        /// </summary>
        /// <value>
        ///   <c>true</c> if [add ver support tube]; otherwise, <c>false</c>.
        /// </value>
        public Boolean? AddVerSupportTube
        {
            get
            {
                return _VerSupportTube;
            }
            set
            {
                _VerSupportTube = value;
            }
        }

        /// <summary>
        /// Is ladder run placed above other ladder runs
        /// </summary>
        /// <value>
        ///   <c>true</c> if [stacked in line]; otherwise, <c>false</c>.
        /// </value>
        public Boolean? StackedInLine
        {
            get
            {
                return _StackedInLine;
            }
            set
            {
                _StackedInLine = value;
            }
        }

        /// <summary>
        /// Adjustments made by designer
        /// </summary>
        /// <value>
        ///   <c>true</c> if [customized]; otherwise, <c>false</c>.
        /// </value>
        public bool? Customized
        {
            get
            {
                return _Customized;
            }
            set
            {
                _Customized = value;
            }
        }

        /// <summary>
        /// The landing spacing for landing ladders
        /// </summary>
        /// <value>
        /// The landing spacing.
        /// </value>
        public eVerticalSpacing? LandingSpacing
        {
            get
            {
                return _LandingSpacing;
            }
            set
            {
                _LandingSpacing = value;
            }
        }

        /// <summary>
        /// Gets or sets the ladder bay side.
        /// </summary>
        /// <value>
        /// The ladder bay side.
        /// </value>
        public eSide? BaySide
        {
            get
            {
                return Transform?.PlanSide;
            }
            set
            {
                // Reads tolerate a missing Transform and yield null, but this setter writes
                // through Transform directly, so Transform must be set before assigning. The same
                // holds for the BaySideAlignment, LadderOrientation, IsInside and BayAlignment
                // setters.
                Transform.PlanSide = value;
            }
        }

        /// <summary>
        /// Gets or sets the ladder bay side alignment method.
        /// </summary>
        /// <value>
        /// The ladder bay side alignment.
        /// </value>
        public eUsedSide? BaySideAlignment
        {
            get
            {
                return Transform?.EndSide;
            }
            set
            {
                Transform.EndSide = value;
            }
        }

        /// <summary>
        /// Gets or sets the ladder orientation.
        /// </summary>
        /// <value>
        /// The ladder orientation.
        /// </value>
        public eDirection? LadderOrientation
        {
            get
            {
                return Transform?.Direction;
            }
            set
            {
                Transform.Direction = value;
            }
        }

        /// <summary>
        /// Utility method.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is inside; otherwise, <c>false</c>.
        /// </value>
        public Boolean? IsInside
        {
            get
            {
                // Only Left_In reads as true and every other placement reads as false. A missing
                // Transform or Placement reads as null.
                if (Transform?.Placement != null) return Transform.Placement == ePlacement.Left_In;
                return null;
            }
            set
            {
                // Null is written as Left_Out, so assigning null does not clear Placement, and a
                // later read returns false, not null.
                Transform.Placement = (value ?? false) ? ePlacement.Left_In : ePlacement.Left_Out;
            }
        }

        /// <summary>
        /// The ladder bay alignment in plan view.
        /// </summary>
        /// <value>
        /// The ladder bay alignment.
        /// </value>
        public eContentAlignment? BayAlignment
        {
            get
            {
                // An explicit Transform.Alignment wins. Otherwise the alignment is derived from
                // BaySide, with BaySideAlignment defaulting to eUsedSide.Max when unset. With no
                // BaySide the result is null. Assigning a value stores it in Transform.Alignment,
                // which from then on overrides the derived one.
                return Transform?.Alignment ?? BaySide?.ConvertToContentAlignment(BaySideAlignment.GetValueOrDefault(eUsedSide.Max));
            }
            set
            {
                Transform.Alignment = value;
            }
        }

        /// <summary>
        /// Utility method to set the ladder as inclined or vertical if not
        /// you can set the ladderType preperty with the respective ladder type.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is inclined; otherwise, <c>false</c>.
        /// </value>
        public bool? IsInclined
        {
            get
            {
                // Any ladder type other than Inclined reads as false. Null means the type is
                // unset.
                if (LadderType != null)
                    return LadderType == eLadderType.Inclined;

                return null;
            }
            set
            {
                // Null clears LadderType. True or false always leaves it as Inclined or Vertical.
                if (value == null)
                    LadderType = null;
                else
                    LadderType = value.Value ? eLadderType.Inclined : eLadderType.Vertical;
            }
        }

        /// <summary>
        /// Utility method to determine if ladders are caged.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [add ladder cage]; otherwise, <c>false</c>.
        /// </value>
        public bool? AddLadderCage
        {
            get
            {
                // Every cage type except None counts as caged.
                if (LadderCageType != null) return LadderCageType != eLadderCageType.None;
                return null;
            }
            set
            {
                if (value != null)
                {
                    // True keeps an existing non-None cage type and switches to LadderCage only
                    // when the current type, or the enum's default value when unset, is None.
                    // False always writes None and null clears the type.
                    if (value.Value && LadderCageType.GetValueOrDefault() == eLadderCageType.None)
                        LadderCageType = eLadderCageType.LadderCage;
                    else if (!value.Value)
                        LadderCageType = eLadderCageType.None;
                }
                else
                {
                    LadderCageType = null;
                }
            }
        }
        #endregion
        /// <summary>
        /// Gets the deck access options.
        /// </summary>
        /// <returns></returns>
        public DeckAccessOptions GetDeckAccessOptions()
        {
            // Unlike the DeckAccessOptions property, this never returns null. The instance created
            // here is stored in the DataMember field, so it is serialized from then on.
            if (this.DeckAccessOptions == null)
            {
                this.DeckAccessOptions = new DeckAccessOptions();
            }
            return this.DeckAccessOptions;
        }
    }
}
