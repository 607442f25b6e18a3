/*
 * Options for one scaffold bay: type, height, ladders, netting, side brackets, vertical settings,
 * support bracing, and a list of level options in which the top and base levels are found by their
 * LevelType. Most properties pass through to DataMember fields. The Get methods create and store a
 * missing sub-object so callers can edit it in place. VerticalSettings is built on first read and
 * tagged from this bay's ClassType, and RemoveEmptyOptions nulls sub-objects whose JSON is empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class BayOptions : CommonScaffOptions
    {
        [DataMember] public eBayType? _BayType;
        [DataMember] public bool? _AddLadders;
        [DataMember] public bool? _TopNetting;
        [DataMember] public bool? _BottomNetting;
        [DataMember] public LadderRunOptions _LadderRunOptions;
        [DataMember] public HorizontalOptions _BracketOptions;
        [DataMember] public double? _Height;
        [DataMember] public eBracketConfig? _SideBracketConfig;
        [DataMember] public VerticalSettings _VerticalSettings;
        [DataMember] public BracingOptions _TopSupportBraceOptions;
        [DataMember] public BracingOptions _SupportBraceOptions;
        [DataMember] public List<BayLevelOptions> _LevelOptions;

        public eBayType? BayType
        {
            get => _BayType;
            set => _BayType = value;
        }

        public HorizontalOptions BracketOptions
        {
            get => _BracketOptions;
            set => _BracketOptions = value;
        }

        public bool? AddLadders
        {
            get => _AddLadders;
            set => _AddLadders = value;
        }

        public LadderRunOptions LadderRunOptions
        {
            get => _LadderRunOptions;
            set => _LadderRunOptions = value;
        }

        public double? Height
        {
            get => _Height;
            set => _Height = value;
        }

        public eBracketConfig? SideBracketConfig
        {
            get => _SideBracketConfig;
            set => _SideBracketConfig = value;
        }

        /// <summary>
        /// Reads as null when no bracket options exist. Setting it creates a HorizontalOptions
        /// first, so the length has somewhere to go.
        /// </summary>
        public double? BracketSize
        {
            get => BracketOptions?.Length;
            set => (BracketOptions ??= new HorizontalOptions()).Length = value;
        }

        public bool? TopNetting
        {
            get => _TopNetting;
            set => _TopNetting = value;
        }

        public bool? BottomNetting
        {
            get => _BottomNetting;
            set => _BottomNetting = value;
        }

        /// <summary>
        /// Never returns null: a missing value is created and kept by GetVerticalSetting, so even a
        /// read adds settings to this object.
        /// </summary>
        public VerticalSettings VerticalSettings
        {
            get => _VerticalSettings ?? GetVerticalSetting();
            set => _VerticalSettings = value;
        }

        /// <summary>
        /// Reading or writing this also causes VerticalSettings to be created.
        /// </summary>
        public VerticalOptions VerticalOptions
        {
            get => VerticalSettings.CommonOptions;
            set => VerticalSettings.CommonOptions = value;
        }

        public BracingOptions TopSupportBraceOptions
        {
            get => _TopSupportBraceOptions;
            set => _TopSupportBraceOptions = value;
        }

        public BracingOptions SupportBraceOptions
        {
            get => _SupportBraceOptions;
            set => _SupportBraceOptions = value;
        }
        public List<BayLevelOptions> LevelOptions
        {
            get => _LevelOptions;
            set => _LevelOptions = value;
        }

        /// <summary>
        /// Only the first entry of each level type counts, and later duplicates are ignored by
        /// these lookups.
        /// </summary>
        public BayLevelOptions TopLevelOptions => LevelOptions?.FirstOrDefault(x => x.LevelType == eLevelType.TopLevel);
        public BayLevelOptions BaseLevelOptions => LevelOptions?.FirstOrDefault(x => x.LevelType == eLevelType.BaseLevel);

        public LadderRunOptions GetLadderRunOptions()
        {
            return LadderRunOptions ?? (LadderRunOptions = new LadderRunOptions());
        }
        
        /// <summary>
        /// Adds a TopLevel entry when none exists, then looks it up again. The returned object is
        /// therefore the one held in LevelOptions, and edits to it stay in this bay.
        /// </summary>
        public BayLevelOptions GetTopLevelOptions()
        {
            if (LevelOptions == null)
                LevelOptions = new List<BayLevelOptions>();
            if (TopLevelOptions == null)
                LevelOptions.Add(new BayLevelOptions() {LevelType = eLevelType.TopLevel});
            return TopLevelOptions;
        }
        public BayLevelOptions GetBaseLevelOptions()
        {
            if (LevelOptions == null)
                LevelOptions = new List<BayLevelOptions>();
            if (BaseLevelOptions == null)
                LevelOptions.Add(new BayLevelOptions() { LevelType = eLevelType.BaseLevel });
            return BaseLevelOptions;
        }

        public BracingOptions GetTopSupportBraceOptions()
        {
            return TopSupportBraceOptions ?? (TopSupportBraceOptions= new BracingOptions());
        }
        public BracingOptions GetSupportBraceOptions()
        {
            return SupportBraceOptions ?? (SupportBraceOptions = new BracingOptions());
        }

        /// <summary>
        /// Runs the base transform cleanup first, then clears the ladder run and both bracing
        /// options when they are empty. LevelOptions, BracketOptions and VerticalSettings are left
        /// as they are.
        /// </summary>
        public override void RemoveEmptyOptions()
        {
            base.RemoveEmptyOptions();
            if (LadderRunOptions != null && LadderRunOptions.IsEmpty())
            {
                LadderRunOptions = null;
            }
            if (TopSupportBraceOptions != null && TopSupportBraceOptions.IsEmpty())
            {
                TopSupportBraceOptions = null;
            }
            if (SupportBraceOptions != null && SupportBraceOptions.IsEmpty())
            {
                SupportBraceOptions = null;
            }
        }

        /// <summary>
        /// Tags every returned option with ClassType plus "Vertical"; for example, "Bay" gives
        /// "BayVertical". The common options get an extra ".Base" suffix and IsSkipped false.
        /// Without a ClassType, the new settings stay untagged.
        /// </summary>
        private VerticalSettings GetVerticalSetting()
        {
            if (_VerticalSettings == null)
            {
                _VerticalSettings = new VerticalSettings();
                if (!ClassType.IsNullOrEmpty())
                {
                    var options = VerticalSettings.GetAllOptions();
                    var classType = ClassType + "Vertical";
                    options.ForEach(x => x.ClassType = classType);
                    // Set after the loop, so this value wins if the common options are among those
                    // returned by GetAllOptions.
                    _VerticalSettings.CommonOptions.ClassType = classType + ".Base";
                    _VerticalSettings.CommonOptions.IsSkipped = false;
                }
            }
            return _VerticalSettings;
        }
    }
}
