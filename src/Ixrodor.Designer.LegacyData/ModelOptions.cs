/*
 * Holds the serializable options for a scaffold model: public fields carry data-contract
 * serialization and properties wrap them. Several getters create missing option objects on first
 * access and store them, so reading them changes the instance. VerticalOptions derives defaults
 * from the inherited ClassType, and GetTopLevelOptions appends a top-level entry to the level
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
	[DataContract]
	public class ModelOptions : CommonScaffOptions
	{
		[DataMember]
		public LayoutOptions _LayoutOptions;
		
		[DataMember]
		public VerticalOptions _VerticalOptions;
		
		[DataMember]
		public string _Manufacturer;
		
		[DataMember]
		public eBracketConfig? _SideBracketConfig;
		
		[DataMember]
		public eCornerType? _CornerType;
		
		[DataMember]
		public LadderRunOptions _LadderRunOptions;
		
		[DataMember]
		public List<BayLevelOptions> _LevelOptions;

		public string Manufacturer { get => _Manufacturer; set => _Manufacturer = value; }
		public LayoutOptions LayoutOptions { get => _LayoutOptions; set => _LayoutOptions = value; }
		/// <summary>
		/// Falls back to GetVerticalOptions, which stores what it builds, so later reads return
		/// that same instance.
		/// </summary>
		public VerticalOptions VerticalOptions { get => _VerticalOptions ?? GetVerticalOptions(); set => _VerticalOptions = value; }
		public eBracketConfig? SideBracketConfig { get => _SideBracketConfig; set => _SideBracketConfig = value; }
		public eCornerType? CornerType { get => _CornerType; set => _CornerType = value; }
		public LadderRunOptions LadderRunOptions { get => _LadderRunOptions; set => _LadderRunOptions = value; }
		public List<BayLevelOptions> LevelOptions { get => _LevelOptions; set => _LevelOptions = value; }

		/// <summary>
		/// Yields null when the list is null or has no TopLevel entry; unlike GetTopLevelOptions it
		/// never creates one.
		/// </summary>
		public BayLevelOptions TopLevelOptions =>
			LevelOptions?.FirstOrDefault(x => x._LevelType == eLevelType.TopLevel);

		public LadderRunOptions GetLadderRunOptions() =>
			LadderRunOptions ?? (LadderRunOptions = new LadderRunOptions());

		public BayLevelOptions GetTopLevelOptions()
		{
			if (LevelOptions == null)
				LevelOptions = new List<BayLevelOptions>();
			// Adds only when no TopLevel entry exists, so repeated calls don't add duplicates.
			if (TopLevelOptions == null)
				LevelOptions.Add(new BayLevelOptions {_LevelType = eLevelType.TopLevel});
			return TopLevelOptions;
		}


		private VerticalOptions GetVerticalOptions()
		{
			if (_VerticalOptions == null)
			{
				_VerticalOptions = new VerticalOptions();
				if (!ClassType.IsNullOrEmpty())
				{
					// For a ClassType of "Frame", the vertical class type becomes
					// "FrameVertical.Base".
					var vertType = ClassType + "Vertical";
					_VerticalOptions.ClassType = vertType + ".Base";
					_VerticalOptions.IsSkipped = false;
				}
			}
			return _VerticalOptions;
		}

		public LayoutOptions GetLayoutOptions()
		{
			if (LayoutOptions == null)
			{
				LayoutOptions = new LayoutOptions();
				LayoutOptions.RunnerOptions = new HorizontalOptions();
				LayoutOptions.BearerOptions = new HorizontalOptions();
				LayoutOptions.BracketOptions = new HorizontalOptions();
				// These are reset only when LayoutOptions was missing, so existing brace and
				// decking settings otherwise stay.
				FaceBraceOptions = new BracingOptions();
				DeckingOptions = new DeckingOptions();
			}
			return LayoutOptions;
		}

	}
}
