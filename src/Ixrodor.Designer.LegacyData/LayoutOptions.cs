using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Options used with scaffold layout designer to build scaffolds
    /// </summary>
    /// <seealso cref="BaseOptions" />
    [DataContract]
    public class LayoutOptions : BaseOptions
    {
        #region Fields

        /// <summary>
        /// The public underscore fields, not the properties, are the DataMembers, so their names
        /// are the serialized member names. Renaming a field breaks reading data stored under the
        /// old name, while renaming a property does not.
        /// </summary>
        [DataMember]
        public HorizontalOptions _BracketOptions;

        [DataMember]
        public HorizontalOptions _BearerOptions;

        [DataMember]
        public HorizontalOptions _RunnerOptions;

        [DataMember]
        public Double? _Height;

        [DataMember]
        public Double? _Width;

        [DataMember]
        public Double? _Length;

        /// <summary>
        /// The minimum guardrail gap
        /// </summary>
        [DataMember]
        public Double? _MinGuardrailGap;

        /// <summary>
        /// The bottom level offset
        /// </summary>
        [DataMember]
        public Double? _BottomLevelOffset;

        /// <summary>
        /// The top level offset
        /// </summary>
        [DataMember]
        public Double? _TopLevelOffset;

        /// <summary>
        /// The bottom offset element type
        /// </summary>
        [DataMember]
        public eOffsetElementType? _BottomOffsetElementType;

        /// <summary>
        /// The top offset element type
        /// </summary>
        [DataMember]
        public eOffsetElementType? _TopOffsetElementType;

        /// <summary>
        /// The side offsets
        /// </summary>
        [DataMember]
        public Dictionary<eSide, Double?> _SideOffsets;

        /// <summary>
        /// The locked offset sides
        /// </summary>
        [DataMember]
        public eSide? _LockedOffsetSides;

        /// <summary>
        /// The wall offset element type
        /// </summary>
        [DataMember]
        public eOffsetElementType? _WallOffsetElementType;

        /// <summary>
        /// Array of layout levels as sent from the designer
        /// </summary>
        [DataMember]
        public List<LayoutLevel> _LayoutLevels;

        #endregion Fields

        #region Properties

        /// <summary>
        /// current walls length
        /// </summary>
        public Double? Length
        {
            get
            {
                return _Length;
            }
            set
            {
                _Length = value;
            }
        }

        /// <summary>
        /// current walls width
        /// </summary>
        public Double? Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
            }
        }

        /// <summary>
        /// current walls height
        /// </summary>
        public Double? Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
            }
        }

        /// <summary>
        /// Runner options used for guidelings
        /// </summary>
        /// <value>
        /// The runner options.
        /// </value>
        public HorizontalOptions RunnerOptions
        {
            get
            {
                return _RunnerOptions;
            }
            set
            {
                _RunnerOptions = value;
            }
        }

        /// <summary>
        /// Bearer options used for guidelines
        /// </summary>
        /// <value>
        /// The bearer options.
        /// </value>
        public HorizontalOptions BearerOptions
        {
            get
            {
                return _BearerOptions;
            }
            set
            {
                _BearerOptions = value;
            }
        }

        /// <summary>
        /// Gets or sets the bracket options.
        /// </summary>
        /// <value>
        /// The bracket options.
        /// </value>
        public HorizontalOptions BracketOptions
        {
            get
            {
                return _BracketOptions;
            }
            set
            {
                _BracketOptions = value;
            }
        }

        /// <summary>
        /// Gets or sets the side offsets.
        /// </summary>
        /// <value>
        /// The side offsets.
        /// </value>
        public Dictionary<eSide, double?> SideOffsets
        {
            get
            {
                return _SideOffsets;
            }

            set
            {
                _SideOffsets = value;
            }
        }

        /// <summary>
        /// Gets or sets the top offset.
        /// </summary>
        /// <value>
        /// The top offset.
        /// </value>
        public Double? TopOffset
        {
            get
            {
                return _TopLevelOffset;
            }

            set
            {
                _TopLevelOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets the bottom offset.
        /// </summary>
        /// <value>
        /// The bottom offset.
        /// </value>
        public Double? BottomOffset
        {
            get
            {
                return _BottomLevelOffset;
            }

            set
            {
                _BottomLevelOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets the top offset element type.
        /// </summary>
        /// <value>
        /// The top offset element type.
        /// </value>
        public eOffsetElementType? TopOffsetElementType
        {
            get
            {
                return _TopOffsetElementType;
            }

            set
            {
                _TopOffsetElementType = value;
            }
        }

        /// <summary>
        /// Gets or sets the bottom offset element type.
        /// </summary>
        /// <value>
        /// The bottom offset element type.
        /// </value>
        public eOffsetElementType? BottomOffsetElementType
        {
            get
            {
                return _BottomOffsetElementType;
            }

            set
            {
                _BottomOffsetElementType = value;
            }
        }

        /// <summary>
        /// The minimum gap between wall and the Guardrail
        /// </summary>
        /// <value>
        /// The gap of the minimum guardrail.
        /// </value>
        public double? MinGuardrailGap
        {
            get
            {
                return _MinGuardrailGap;
            }

            set
            {
                _MinGuardrailGap = value;
            }
        }

        /// <summary>
        /// Gets or sets the sides locked.
        /// </summary>
        /// <value>
        /// The sides locked.
        /// </value>
        public eSide? LockedOffsetSides
        {
            get
            {
                return _LockedOffsetSides;
            }

            set
            {
                _LockedOffsetSides = value;
            }
        }

        /// <summary>
        /// Gets or sets the wall offset element type.
        /// </summary>
        /// <value>
        /// The wall offset element type.
        /// </value>
        public eOffsetElementType? WallOffsetElementType
        {
            get
            {
                return _WallOffsetElementType;
            }

            set
            {
                _WallOffsetElementType = value;
            }
        }

        /// <summary>
        /// Utility method to get a side offset
        /// </summary>
        /// <value>
        /// The side offset.
        /// </value>
        public Double? SideOffset
        {
            get
            {
                // Returns the first side with a non-null offset, checked in the order Left, Right,
                // Top, Bottom, Center. Example: {Right: 0.5, Top: 1.0} gives 0.5.
                return GetOffset(eSide.Left) ?? GetOffset(eSide.Right) ?? GetOffset(eSide.Top) ?? GetOffset(eSide.Bottom) ?? GetOffset(eSide.Center, false);
            }
            set
            {
                // Only Left is written. Because Left is checked first, a non-null value reads back
                // unchanged, while null removes Left and the read falls back to the other sides.
                SetOffset(eSide.Left, value);
            }
        }

        /// <summary>
        /// Utility method which returns true if top offset is element type legs.
        /// </summary>
        /// <value>
        /// The limit top of legs.
        /// </value>
        public bool? LimitTopOfLegs
        {
            get
            {
                if (TopOffsetElementType == null)
                    return null;

                // Any element type other than Legs reads as false. Setting false writes Frame and
                // null clears the type.
                return TopOffsetElementType == eOffsetElementType.Legs;
            }

            set
            {
                if (value == null)
                {
                    TopOffsetElementType = null;
                    return;
                }

                TopOffsetElementType = value.Value ? eOffsetElementType.Legs : eOffsetElementType.Frame;
            }
        }

        /// <summary>
        /// Runner material type used
        /// </summary>
        /// <value>
        /// The runner mat type.
        /// </value>
        public eHorizontalType? RunnerMatType
        {
            get
            {
                return RunnerOptions?.MaterialType;
            }
            set
            {
                // Setters create the HorizontalOptions on demand, even when assigning null,
                // whereas the getters return null without creating one.
                GetRunnerOptions().MaterialType = value;
            }
        }

        /// <summary>
        /// Bearer material type used.
        /// </summary>
        /// <value>
        /// The bearer mat type.
        /// </value>
        public eHorizontalType? BearerMatType
        {
            get
            {
                return BearerOptions?.MaterialType;
            }
            set
            {
                GetBearerOptions().MaterialType = value;
            }
        }

        /// <summary>
        /// runner size
        /// </summary>
        /// <value>
        /// The size of the runner.
        /// </value>
        public Double? RunnerSize
        {
            get
            {
                return RunnerOptions?.Length;
            }
            set
            {
                GetRunnerOptions().Length = value;
            }
        }

        /// <summary>
        /// Bearer size.
        /// </summary>
        /// <value>
        /// The size of the bearer.
        /// </value>
        public Double? BearerSize
        {
            get
            {
                return BearerOptions?.Length;
            }
            set
            {
                GetBearerOptions().Length = value;
            }
        }

        /// <summary>
        /// Bracket size
        /// </summary>
        /// <value>
        /// The size of the bracket.
        /// </value>
        public double? BracketSize
        {
            get
            {
                return BracketOptions?.Length;
            }
            set
            {
                GetBracketOptions().Length = value;
            }
        }

        /// <summary>
        /// Array of layout levels as sent from the designer
        /// </summary>
        /// <value>
        /// The layout levels.
        /// </value>
        public List<LayoutLevel> LayoutLevels
        {
            get
            {
                return _LayoutLevels;
            }

            set
            {
                _LayoutLevels = value;
            }
        }
        #endregion

        #region Utils
        /// <summary>
        /// Gets the runner options.
        /// </summary>
        /// <returns></returns>
        public HorizontalOptions GetRunnerOptions()
        {
            // Stores the new instance in the DataMember field, so an otherwise empty
            // HorizontalOptions is serialized after the first call.
            return RunnerOptions ?? (RunnerOptions = new HorizontalOptions());
        }

        /// <summary>
        /// Gets the bearer options.
        /// </summary>
        /// <returns></returns>
        public HorizontalOptions GetBearerOptions()
        {
            return BearerOptions ?? (BearerOptions = new HorizontalOptions());
        }

        /// <summary>
        /// Gets the bracket options.
        /// </summary>
        /// <returns></returns>
        public HorizontalOptions GetBracketOptions()
        {
            return BracketOptions ?? (BracketOptions = new HorizontalOptions());
        }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="defaultOffset">if set to <c>true</c> [default offset].</param>
        /// <returns></returns>
        public Double? GetOffset(eSide side, bool defaultOffset = false)
        {
            if (SideOffsets.IsNullOrEmpty() || !SideOffsets.ContainsKey(side))
            {
                // For a missing side, defaultOffset makes it use the Left offset instead. The
                // nested call passes false, so the fallback stops after one step and yields null
                // when Left is missing too.
                return defaultOffset ? GetOffset(eSide.Left) : null;
            }

            // A stored null is returned as is. It is not treated as missing, so defaultOffset does
            // not fall back to Left for it.
            return SideOffsets[side];
        }

        /// <summary>
        /// Sets the offset.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="value">The value.</param>
        public void SetOffset(eSide side, Double? value)
        {
            // Ensures a dictionary exists before writing. An existing empty dictionary is swapped
            // for a new instance.
            if (SideOffsets.IsNullOrEmpty())
                SideOffsets = new Dictionary<eSide, double?>();

            // Null removes the side instead of storing null. Removing an absent side does nothing.
            if (value == null && SideOffsets.ContainsKey(side))
            {
                SideOffsets.Remove(side);
            }
            else if (value != null)
            {
                // The indexer adds or overwrites, so setting the same side twice keeps the last
                // value.
                SideOffsets[side] = value;
            }
        }
        #endregion
    }
}
