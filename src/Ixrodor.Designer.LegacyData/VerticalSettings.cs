/*
 * Stores vertical options by side, with the Center entry used as the common options for all sides.
 * Reading a missing side through the indexer creates that side and links it to the parent
 * settings' matching side and then to the common options. Assigning ParentSettings re-links the
 * entries that already exist. BaseJackSides combines the per-side HasBaseJack flags into one eSide
 * value and spreads a value back out to those flags.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// The replacement indexer below runs only when the object is accessed through the
    /// VerticalSettings type; access through a Dictionary reference uses the base indexer, which
    /// neither creates nor links entries.
    /// </summary>
    public class VerticalSettings : Dictionary<eSide, VerticalOptions>
    {
        private VerticalSettings parentSettings;

        /// <summary>
        /// Reading a missing key adds an entry, so even a read changes the dictionary. A new Center
        /// entry gets no parent links, while any other side is linked to the parent's same side, if
        /// that exists, and to CommonOptions.
        /// </summary>
        public new VerticalOptions this[eSide side]
        {
            get
            {
                if (!base.ContainsKey(side))
                {
                    //Create new if doesn't exist
                    var newOptions = new VerticalOptions() { ClassType = "ScafVertical" };
                    newOptions.Transform.ParentSide = side;
                    //If not center side
                    if (side != eSide.Center)
                    {
                        //If parent has options on this side
                        if (ParentSettings != null && ParentSettings.ContainsKey(side))
                        {
                            //Add with precedence over generic in case parent itself is null
                            newOptions.AddParentOptions(ParentSettings[side], 0);
                        }
                        // Reading CommonOptions here can itself create the Center entry through
                        // this same indexer.
                        newOptions.AddParentOptions(CommonOptions);
                    }
                    base.Add(side, newOptions);
                }
                return base[side];
            }
            // Assigning an entry replaces it as given, with no parent linking.
            set => base[side] = value;
        }

        /// <summary>
        /// Sides created after this assignment are linked by the indexer instead; this setter
        /// handles only the entries that exist when it runs.
        /// </summary>
        public VerticalSettings ParentSettings
        {
            get { return parentSettings; }
            set
            {
                parentSettings = value;
                if (value != null)
                {
                    // Reading value.CommonOptions creates the parent's Center entry if it is
                    // missing.
                    CommonOptions.AddParentOptions(value.CommonOptions);
                    // Checking value.ContainsKey before indexing means that no new entries are
                    // created in the parent here.
                    foreach (var option in this.Where(x => x.Key != eSide.Center && value.ContainsKey(x.Key)))
                    {
                        option.Value.AddParentOptions(parentSettings[option.Key], 0);
                    }
                }
                else
                {
                    // Clearing the parent leaves each side linked only to this object's own
                    // CommonOptions.
                    CommonOptions.ParentOptions = null;
                    this.GetCurrentOptions().ToList().ForEach(x =>
                    {
                        x.Value.ParentOptions = null;
                        x.Value.AddParentOptions(CommonOptions);
                    });
                }
            }
        }

        /// <summary>
        /// Returns a new dictionary without Center and never creates entries, unlike the indexer.
        /// </summary>
        public Dictionary<eSide, VerticalOptions> GetCurrentOptions()
        {
            return this.Where(x => x.Key != eSide.Center).ToDictionary(x => x.Key, y => y.Value);
        }

        /// <summary>
        /// Goes through the indexer, so it creates an entry for every side in AllBaySidesArray that
        /// is still missing.
        /// </summary>
        public List<VerticalOptions> GetAllOptions()
        {
            return Old_Defaults.AllBaySidesArray.Select(x => this[x]).ToList();
        }

        public VerticalOptions CommonOptions
        {
            get { return this[eSide.Center]; }
            set { this[eSide.Center] = value; }
        }

        /// <summary>
        /// With no side entries, the result comes from CommonOptions alone: true gives AllBaySides,
        /// false gives Center, and null gives null. Once side entries exist, the common flag is
        /// ignored.
        /// </summary>
        public eSide? BaseJackSides
        {
            get
            {
                var sides = this.GetCurrentOptions();

                if (sides.IsNullOrEmpty())
                {
                    if (CommonOptions.HasBaseJack != null)
                    {
                        return CommonOptions.HasBaseJack.Value ? Old_Defaults.AllBaySides : eSide.Center;
                    }

                    return null;
                }

                var sideValues = new Dictionary<eSide, bool?>();

                foreach (var side in Old_Defaults.AllBaySidesArray)
                {
                    sideValues.Add(side, null);
                    if (sides.ContainsKey(side) && sides[side].HasBaseJack != null)
                    {
                        sideValues[side] = sides[side].HasBaseJack;
                    }
                }

                // For example, one side set to true, one to false and the rest unset combine to
                // just the true side; if every side is unset, the result is null.
                if (sideValues.All(x => x.Value == null))
                {
                    return null;
                }

                return ConvertToSides(sideValues);
            }
            set
            {
                var sides = this.GetCurrentOptions();

                // Null clears the flag on the common options and on every existing side, without
                // creating new entries.
                if (value == null)
                {
                    foreach (var option in sides)
                    {
                        (option.Value as VerticalOptions).HasBaseJack = null;
                    }

                    CommonOptions.HasBaseJack = null;
                }
                else
                {
                    // Center stands for "no base jack", so the common flag is true for any other
                    // value.
                    CommonOptions.HasBaseJack = value != eSide.Center;

                    // When no side entries exist, AllBaySides is represented by the common flag
                    // alone, and no entries are created.
                    if (sides.IsNullOrEmpty() && value == Old_Defaults.AllBaySides)
                    {
                        return;
                    }

                    foreach (var side in Old_Defaults.AllBaySidesArray)
                    {
                        // Uses the indexer, so this creates an entry for every side that is
                        // missing.
                        this[side].HasBaseJack = value.Value.HasSide(side);
                    }
                }
            }
        }

        /// <summary>
        /// Both false and unset flags are left out; only sides set to true take part in the
        /// combined value.
        /// </summary>
        private eSide ConvertToSides(Dictionary<eSide, bool?> sideValues)
        {
            return sideValues.Where(x => x.Value.GetValueOrDefault()).Select(x => x.Key).ToArray().SideArrayToEnum();
        }
    }
}
