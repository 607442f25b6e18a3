/*
 * Gathers per-feature option objects for a scaffold entity (stairs, side settings, deck access,
 * loading, decking, plan bracing, mid transoms) behind properties that read and write the
 * serialized fields. Fall protection, tie support and face bracing are not stored here; they are
 * reached through SideSettings.CommonOptions, and SideSettings builds itself through
 * GetSideSetting on first read. The Get* methods create and store a default object when one is
 * missing. RemoveEmptyOptions sets to null any object whose IsEmpty reports true.
 */
using System;
using System.Runtime.Serialization;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract()]
    public class CommonScaffOptions : BaseEntityOptions
    {
        [DataMember()]
        public StairOptions _StairOptions;
        [DataMember()]
        public SideSettings _SideSettings;
        [DataMember()]
        public DeckAccessOptions _DeckAccessOptions;
        [DataMember()]
        public LoadingOptions _LoadingOptions;
        [DataMember()]
        public DeckingOptions _DeckingOptions;
        [DataMember]
        public BracingOptions _HorBracingOptions;
        [DataMember]
        public MidTransomOptions _MidTransomOptions;


        public MidTransomOptions MidTransomOptions
        {
            get => _MidTransomOptions;
            set => _MidTransomOptions = value;
        }

        /// <summary>
        /// Options for controlling the placement of horizontal (plan) bracing. Applies to ScafHorBracing.
        /// </summary>
        public BracingOptions PlanBraceOptions
        {
            get => _HorBracingOptions;
            set => _HorBracingOptions = value;
        }

        /// <summary>
        /// Gets or sets options for controlling the decking placement. Applies to ScafDecking.
        /// </summary>
        public DeckingOptions DeckingOptions
        {
            get => _DeckingOptions;
            set => _DeckingOptions = value;
        }

        /// <summary>
        /// Gets or sets options for controlling the loading placement. Applies to ScafLoad.
        /// </summary>
        public LoadingOptions LoadingOptions
        {
            get => _LoadingOptions;
            set => _LoadingOptions = value;
        }

        /// <summary>
        /// Gets or sets options for controlling the deck access placement. Applies to ScafDeckAccess.
        /// </summary>
        public DeckAccessOptions DeckAccessOptions
        {
            get => _DeckAccessOptions;
            set => _DeckAccessOptions = value;
        }

        /// <summary>
        /// Gets or sets options for controlling the stair placement. Applies to ScafStairs.
        /// </summary>
        public StairOptions StairOptions
        {
            get => _StairOptions;
            set => _StairOptions = value;
        }

        /// <summary>
        /// Gets or sets options for controlling the side placements. Applies to ScafFacade.
        /// </summary>
        public SideSettings SideSettings
        {
            // Never null from here: a missing _SideSettings is created by GetSideSetting with no
            // owner element and stored, so just reading this property changes the object.
            get => _SideSettings ?? GetSideSetting(null);
            set => _SideSettings = value;
        }

        /// <summary>
        /// Gets or sets options for controlling the side placements. Applies to ScafFacade.
        /// </summary>
        public PanelOptions SideOptions
        {
            // Reads through SideSettings, so it too creates side settings when none exist; the
            // three properties below chain one step further through this one.
            get => SideSettings.CommonOptions;
            set => SideSettings.CommonOptions = value;
        }

        public FallProtectionOptions FallProtectionOptions
        {
            get => SideOptions.FallProtectionOptions;
            set => SideOptions.FallProtectionOptions = value;
        }

        public TieSupportOptions TieSupportOptions
        {
            get => SideOptions.TieSupportOptions;
            set => SideOptions.TieSupportOptions = value;
        }

        public BracingOptions FaceBraceOptions
        {
            get => SideOptions.FaceBraceOptions;
            set => SideOptions.FaceBraceOptions = value;
        }

        public SideSettings GetSideSetting(IEntityWithSideOptions ownerElement)
        {
            // When the extension reports the settings null or empty, any existing instance is
            // discarded and replaced by a new one tied to ownerElement, and then every side option
            // gets a panel class derived from ClassType.
            if (_SideSettings.IsNullOrEmpty())
            {
                _SideSettings = new SideSettings() { OwnerElement = ownerElement };
                // By this point _SideSettings is set, so this.SideSettings returns it rather than
                // calling back into this method.
                var options = this.SideSettings.GetAllSideOptions();
                if (!ClassType.IsNullOrEmpty())
                {
                    // Every "Scaf" is removed first, then "BayLevel" becomes "Level":
                    // "ScafBayLevel" gives "LevelPanel" and common options "LevelPanel.Base",
                    // while "ScafBay" gives "BayPanel".
                    var panelClass = ClassType.Replace("Scaf", "").Replace("BayLevel", "Level") + "Panel";
                    options.ForEach(x => x.ClassType = panelClass);
                    this._SideSettings.CommonOptions.ClassType = panelClass + ".Base";
                    if (ClassType == "ScafBay")
                    {
                        // we know each bay has a side.. some could be default values, so we are
                        // marking this as false explicty
                        _SideSettings.CommonOptions.IsSkipped = false;
                    }
                }
            }
            else
            {
                var options = _SideSettings.GetAllSideOptions();
                // Existing non-empty settings are kept and only rebound to the given owner, which
                // may be null.
                _SideSettings.OwnerElement = ownerElement;
            }

            return _SideSettings;
        }

        /// <summary>
        /// Each Get* accessor returns the current object or creates, stores and returns a new one,
        /// so callers can write into it without null checks.
        /// </summary>
        public StairOptions GetStairOptions() => this.StairOptions ?? (this.StairOptions = new StairOptions());
        public DeckAccessOptions GetDeckAccessOptions() => this.DeckAccessOptions ?? (this.DeckAccessOptions = new DeckAccessOptions());
        public LoadingOptions GetLoadingOptions() => this.LoadingOptions ?? (this.LoadingOptions = new LoadingOptions());
        public DeckingOptions GetDeckingOptions() => this.DeckingOptions ?? (this.DeckingOptions = new DeckingOptions());
        /// <summary>
        /// These three store into SideOptions, so calling them also forces side settings into
        /// existence.
        /// </summary>
        public TieSupportOptions GetTieSupportOptions() => this.TieSupportOptions ?? (this.TieSupportOptions = new TieSupportOptions());
        public FallProtectionOptions GetFallProtectionOptions() => this.FallProtectionOptions ?? (this.FallProtectionOptions = new FallProtectionOptions());
        public BracingOptions GetPlanBracingOptions() => PlanBraceOptions ?? (PlanBraceOptions = new BracingOptions());
        public BracingOptions GetFaceBracingOptions() => FaceBraceOptions ?? (FaceBraceOptions = new BracingOptions());
        public MidTransomOptions GetMidTransomOptions() => this.MidTransomOptions ?? (this.MidTransomOptions = new MidTransomOptions());

        /// <summary>
        /// Runs the base cleanup first, then clears each empty sub-option; the side-based checks
        /// read through SideSettings and so create side settings when none were present.
        /// </summary>
        public override void RemoveEmptyOptions()
        {
            base.RemoveEmptyOptions();
            if (StairOptions != null && StairOptions.IsEmpty()) StairOptions = null;
            if (DeckAccessOptions != null && DeckAccessOptions.IsEmpty()) DeckAccessOptions = null;
            if (LoadingOptions != null && LoadingOptions.IsEmpty()) LoadingOptions = null;
            if (DeckingOptions != null && DeckingOptions.IsEmpty()) DeckingOptions = null;
            if (TieSupportOptions != null && TieSupportOptions.IsEmpty()) TieSupportOptions = null;
            if (FallProtectionOptions != null && FallProtectionOptions.IsEmpty()) FallProtectionOptions = null;
            if (PlanBraceOptions != null && PlanBraceOptions.IsEmpty()) PlanBraceOptions = null;
            if (FaceBraceOptions != null && FaceBraceOptions.IsEmpty()) FaceBraceOptions = null;
            if (MidTransomOptions != null && MidTransomOptions.IsEmpty()) MidTransomOptions = null;
        }
    }
}
