/*
 * Holds catalog Material models loaded from the master database and answers selection queries over
 * them. Load reads the catalog and keeps entries that fit the assigned System's type and
 * manufacturer, falling back to wider sets when too few match. The two indexers load the list on
 * first use if it is empty, and sort by ActivePriority and then length. The named properties build
 * their sets from those indexers with Union. The Find and Get methods pick a concrete part by
 * length, width or height within a tolerance, trying narrower matches before wider ones. Setting
 * System clears the items, so the next indexer access reloads under the new system.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using FX = Ixrodor.Designer.Core.FxValue;

namespace Ixrodor.Designer.Library
{
    public partial class MaterialList : EntityModelList<Material, MaterialData>
    {
        /// <summary>
        /// This is an instance field, so each MaterialList gets its own list, and changes to one
        /// instance's list do not reach another.
        /// </summary>
        public List<MaterialGroup> HorizontalGroups = new List<MaterialGroup>
        {
            MaterialGroup.StandardLedger,
            MaterialGroup.DoubleLedger,
            MaterialGroup.CanTieRod,
            MaterialGroup.Ladder,
            MaterialGroup.Jack,
            MaterialGroup.Transom,
            MaterialGroup.DaogRoof,
            MaterialGroup.Guardrail,
            MaterialGroup.InFillLedger,
            MaterialGroup.MudSill,
            MaterialGroup.Bridging,
            MaterialGroup.Bridging_18in,
            MaterialGroup.SideBracket,
        };

        public MaterialList()
        {
        }

        /// <summary>
        /// Loads at once with the caller's filter. The parameterless constructor defers loading
        /// until an indexer is first read.
        /// </summary>
        public MaterialList(Func<MaterialData, bool> filter) => Load(filter);

        public IEnumerable<Material> this[HorizontalTypes horizontalType]
        {
            get
            {
                // This lazy load uses no filter. A list built with a filter that matched nothing
                // will therefore reload the full catalog on first access. A load that yields
                // nothing is retried on every read.
                if (!Any())
                {
                    Load();
                }

                // Lower ActivePriority comes first. Ties are broken by the length value, so among
                // equal priorities the shortest part leads.
                return Items.Where(x => x.GetHorizontalType() == horizontalType).OrderBy(x => x.ActivePriority).ThenBy(x => x.Length.Result());
            }
        }

        public IEnumerable<Material> this[MaterialGroup materialGroup]
        {
            get
            {
                if (!Any())
                {
                    Load();
                }

                return Items.Where(x => x.MaterialGroup == materialGroup).OrderBy(x => x.ActivePriority).ThenBy(x => x.Length.Result());
            }
        }

        /// <summary>
        /// Ignores the active flag and the System filter and drops only internal entries. ToList
        /// runs inside the using block, so enumeration finishes before the repository is disposed.
        /// </summary>
        public static IEnumerable<Material> FetchAll()
        {
            using (DbRepository db = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                return db.Materials.ToEnumerable().Where(x => x.isInternal != true).Select(x => DbEntityModel<Material, MaterialData>.CreateFrom(x)).ToList();
            }
        }

        public void Load(Func<MaterialData, bool> filter = null)
        {
            if (filter == null)
            {
                filter = x => true;
            }

            using (DbRepository db = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                // A null isInternal counts as not internal and a null active counts as active. The
                // caller's filter is applied after these two checks.
                List<MaterialData> data = db.Materials.ToEnumerable().Where(x => x.isInternal != true && x.active != false).Where(filter).ToList();
                List<MaterialData> materialDatas = new List<MaterialData>();
                // The manufacturer branch runs only when a manufacturer is set and its text
                // differs from the system type's name. Otherwise selection goes by system type
                // alone.
                if (System != null && !System.Manufacturer.IsNullOrEmpty() && !System.Manufacturer.IsEqual(System.SystemType.ToString()))
                {
                    // Three kinds of entry are kept: entries tied to no system, generic entries
                    // (no manufacturer) flagged for this system type, and entries whose
                    // manufacturer text contains the selected manufacturer.
                    materialDatas = data.Where(x => x.systems == SystemTypes.None
                                                    || (x.systems?.HasFlag(System.SystemType) == true && x.manufacturer.IsNullOrEmpty())
                                                    || (x.manufacturer?.HasString(System.Manufacturer) == true)
                    ).ToList();

                    // Fewer than 25 manufacturer-specific entries counts as a missing catalog. The
                    // user is warned, and the selection is widened so the drawing still has parts.
                    if (materialDatas.Where(x => !x.manufacturer.IsNullOrEmpty()).Count() < 25)
                    {
                        DbContextManager.Default.Notifications.AddError($"'{System.Manufacturer}' manufacturer material catalog not found").WithError($"This drawing has been created using '{System.Manufacturer}' material catalog which is not present or is missing most materials. Please do not modify or save this drawing before importing this catalog.");
                        if (SystemType.GetValueOrDefault() != 0)
                        {
                            // Adds every entry flagged for the system type to the manufacturer
                            // selection.
                            materialDatas = data.Where(x => x.systems.HasFlag(SystemType.Value)).Union(materialDatas).ToList();
                        }
                        else
                        {
                            // With no usable system type, the whole active catalog is used.
                            materialDatas = data;
                        }
                    }
                }
                else if (SystemType.GetValueOrDefault() != 0)
                {
                    // Without a manufacturer, entries flagged for the system type are kept, plus
                    // entries with a systems value of 0.
                    materialDatas = data.Where(x => x.systems.HasFlag(SystemType.Value) || x.systems == 0).ToList();
                }

                // If filtering left nothing, the whole active catalog is used, so an unmatched
                // system still gets parts.
                if (materialDatas.IsNullOrEmpty())
                {
                    materialDatas = data;
                }

                // Items are appended, not replaced; the Clear callback in the System setter is
                // what empties the list.
                AddItems(materialDatas.Select(x => DbEntityModel<Material, MaterialData>.CreateFrom(x)));
            }
        }

        public SystemManufacturer System
        {
            get => GetValue<SystemManufacturer>();
            // Clear runs through SetValue's callback, so materials loaded for the previous system
            // are dropped and the indexers reload on next access.
            set => SetValue(value, () => Clear());
        }

        public SystemTypes? SystemType => System?.SystemType;

        public string Manufacturer => System?.Manufacturer;

        /// <summary>
        /// Union removes repeats. Double ledgers are not listed directly here but come in through
        /// Trusses.
        /// </summary>
        public IEnumerable<Material> AllHorizontals => Ledgers.Union(Tubes).Union(Trusses).Union(SideBrackets).Union(BridgingBeams).Union(LadderBeams).Union(GuardrailFrames).Union(InFillLedgers);
        /// <summary>
        /// A material whose horizontal type is null is filed under the default HorizontalTypes
        /// value.
        /// </summary>
        public ILookup<HorizontalTypes, Material> Horizontals => AllHorizontals.ToLookup(x => x.GetHorizontalType() ?? default);

        public IEnumerable<Material> Ledgers => StandardLedgers.Union(Transoms);
        public IEnumerable<Material> StandardLedgers => this[HorizontalTypes.StandardLedger];
        public IEnumerable<Material> Transoms => this[HorizontalTypes.Transom];
        public IEnumerable<Material> DoubleLedgers => this[HorizontalTypes.DoubleLedger];
        /// <summary>
        /// The final OrderBy makes MaterialGroup the primary key. Because LINQ ordering is stable,
        /// priority and length order survive within each group.
        /// </summary>
        public IEnumerable<Material> Trusses => this[HorizontalTypes.Truss].Union(this[HorizontalTypes.DoubleLedger]).OrderBy(x => x.MaterialGroup);

        public IEnumerable<Material> BridgingBeams => this[HorizontalTypes.BridgingBeam];
        public IEnumerable<Material> LadderBeams => this[HorizontalTypes.LadderBeam];
        public IEnumerable<Material> InFillLedgers => this[HorizontalTypes.InFillLedger];
        public IEnumerable<Material> Tubes => this[HorizontalTypes.Tube];
        /// <summary>
        /// The comparison is strict, so a tube exactly at RunnerTubeMaxSize is not short.
        /// </summary>
        public IEnumerable<Material> ShortTubes => Tubes.Where(x => x.ActualOrLength < AppSettings.Default.RunnerTubeMaxSize);
        public IEnumerable<Material> TubesAndLedgers => Ledgers.Union(Tubes);
        /// <summary>
        /// Bearers accept only short tubes, while runners below accept tubes of any length.
        /// </summary>
        public IEnumerable<Material> ValidBearers => Ledgers.Union(Trusses).Union(BridgingBeams).Union(ShortTubes);
        public IEnumerable<Material> ValidRunners => Ledgers.Union(Trusses).Union(BridgingBeams).Union(Tubes);
        public IEnumerable<Material> ValidBracketLedgers => Ledgers.Union(ShortTubes).Union(Transoms).Union(SideBrackets);

        public IEnumerable<Material> StdLedgersAndTrusses => StandardLedgers.Union(Trusses);
        public IEnumerable<Material> LedgersTransomsAndTrusses => Ledgers.Union(Trusses);
        public IEnumerable<Material> SideBrackets => this[HorizontalTypes.SideBracket];

        public IEnumerable<Material> GuardrailFrames => this[MaterialGroup.Guardrail];

        /// <summary>
        /// Combines the three toe board groups, keyed by toe board type. A lookup returns an empty
        /// sequence for an absent key, which FindToeBoard relies on.
        /// </summary>
        public ILookup<ToeBoardType, Material> ToeBoards => this[MaterialGroup.ToeBoard].Union(this[MaterialGroup.ToeBoard_1in]).Union(this[MaterialGroup.Bullnose]).ToLookup(x => x.GetToeboardType());

        /// <summary>
        /// Planks narrower than PlankMinWidth are excluded before grouping by plank type, so no
        /// plank-based query sees them.
        /// </summary>
        public ILookup<PlankType, Material> Planks => this[MaterialGroup.SteelPlank]
                                                     .Union(this[MaterialGroup.SteelDeck])
                                                     .Union(this[MaterialGroup.AluminumPlank])
                                                     .Union(this[MaterialGroup.FiberglassPlank])
                                                     .Union(this[MaterialGroup.AccessDeck_AdaptableLoad])
                                                     .Union(this[MaterialGroup.WoodPlank])
                                                     .Union(this[MaterialGroup.SteelRod])
                                                     .Where(x => x.Width.Result() >= AppSettings.Default.PlankMinWidth)
                                                     .ToLookup(x => x.GetPlankType());

        public IEnumerable<Material> AllPlanks => Planks.SelectMany(x => x);

        public IEnumerable<Material> VerticalPosts => this[MaterialGroup.VerticalPost];
        public IEnumerable<Material> AccessVerticals => this[MaterialGroup.Access];
        public IEnumerable<Material> Clamps => this[MaterialGroup.Clamp];
        public IEnumerable<Material> RightAngleClamps => this[MaterialGroup.RightAngleClamp];
        public IEnumerable<Material> SwivelClamps => this[MaterialGroup.SwivelClamp];
        public IEnumerable<Material> FaceBraces => this[MaterialGroup.FaceBrace].Union(this[MaterialGroup.FaceBrace_3_12_16]);
        public IEnumerable<Material> MidTransoms => this[MaterialGroup.MidTransom].Union(this[MaterialGroup.MidTransom_18in]).Union(this[MaterialGroup.MidTransom_12in]);

        public bool HasEnoughMaterials()
        {
            // Needs more than 10 items, more than 2 horizontals and at least one vertical post.
            // Eleven items with three horizontals and one post pass; ten items fail.
            if (Items.IsNullOrEmpty() || Items.Count() <= 10 || AllHorizontals.Count() <= 2 || this[MaterialGroup.VerticalPost].Count() < 1)
            {
                return false;
            }

            return true;
        }

        public IEnumerable<Material> GetManufacturerMaterials(string manufacturer = null)
        {
            // The list's own Manufacturer gates the call. A manufacturer passed in is used only
            // when the list already has one, and otherwise the result is empty.
            if (Manufacturer.IsNullOrEmpty())
            {
                return Enumerable.Empty<Material>();
            }

            return Items.Where(x => x.Manufacturer.HasString(manufacturer ?? Manufacturer, true, true));
        }

        /// <summary>
        /// Counts items per non-empty manufacturer and builds the dictionary in descending count
        /// order.
        /// </summary>
        public Dictionary<string, int> GetManufacturers() => Items.Where(x => !x.Manufacturer.IsNullOrEmpty()).GroupBy(x => x.Manufacturer).Select(x => new { Key = x.Key, Count = x.Count() }).OrderByDescending(x => x.Count).ToDictionary(x => x.Key, y => y.Count);

        /// <summary>
        /// Lazy iterator: groups are yielded in argument order, each sorted by priority and length.
        /// A group passed twice yields its materials twice.
        /// </summary>
        public IEnumerable<Material> GetMaterials(params MaterialGroup[] groups)
        {
            foreach (MaterialGroup g in groups)
            {
                foreach (Material m in this[g])
                {
                    yield return m;
                }
            }
        }

        public Material FindMaterialByLength(double length, IntervalD tol, params MaterialGroup[] groups) => GetMaterials(groups).GetMaterialByLength(length, tol);

        public Material FindToeBoard(double length, ToeBoardType toeBoardType, IntervalD tol) => ToeBoards[toeBoardType].GetMaterialByLength(length, tol);

        public Material FindHorizontalOrTube(double length, IntervalD tol, IntervalD tubeTol, params HorizontalTypes[] horizontalTypes)
        {
            // Three tries in order: the requested types at tol, then tubes at tol, then tubes at
            // the separate tube tolerance.
            return FindHorizontal(length, tol, horizontalTypes) ?? FindHorizontal(length, tol, HorizontalTypes.Tube) ?? FindHorizontal(length, tubeTol, HorizontalTypes.Tube);
        }

        public Material FindLedgerOrTube(double length, IntervalD tol, IntervalD tubeTol)
        {
            // If a standard ledger or tube within tolerance is not found, the last resort is a
            // tube chosen with IntervalD.BestOver.
            return FindHorizontalOrTube(length, tol, tubeTol, HorizontalTypes.StandardLedger) ?? FindHorizontal(length, IntervalD.BestOver, HorizontalTypes.Tube);
        }

        public Material FindRunnerMaterial(double length, IntervalD tol)
        {
            HorizontalTypes[] selectedTypes = new[] { HorizontalTypes.StandardLedger, HorizontalTypes.Truss, HorizontalTypes.DoubleLedger, HorizontalTypes.BridgingBeam, HorizontalTypes.Transom };

            // An exact fit among the listed types wins before any tolerance match or tube is
            // considered.
            return FindHorizontal(length, IntervalD.ExactFit, selectedTypes) ?? FindHorizontalOrTube(length, tol, IntervalD.TubeTol, selectedTypes);
        }

        public Material FindBearerMaterial(double length, IntervalD tol)
        {
            HorizontalTypes[] selectedTypes = new[] { HorizontalTypes.Transom, HorizontalTypes.StandardLedger, HorizontalTypes.Truss, HorizontalTypes.DoubleLedger, HorizontalTypes.BridgingBeam };
            // Same steps as FindRunnerMaterial, with Transom listed first in the type array.
            return FindHorizontal(length, IntervalD.ExactFit, selectedTypes) ?? FindHorizontalOrTube(length, tol, IntervalD.TubeTol, selectedTypes);
        }


        public Material GetPlanBrace(double length, double width, double tol = 25)
        {
            // Find Face truss braces which is also available in Layers
            List<Material> faceBracesLayers = this[MaterialGroup.FaceBrace_MonoLayers].ToList();
            // Braces in the mono-layer group are preferred. All face braces are used only when
            // that group is empty.
            if (faceBracesLayers.IsNullOrEmpty())
            {
                faceBracesLayers = FaceBraces.ToList();
            }

            if (faceBracesLayers.IsNullOrEmpty())
            {
                return null;
            }

            //First try exact length and width
            Material material = faceBracesLayers.FirstOrDefault(x => (x.LengthEquals(length, tol) && x.WidthEquals(width, tol)) || (x.LengthEquals(width, tol) && x.WidthEquals(length, tol)));

            if (material == null)
            {
                //Ok, let's try Face-to-Face.
                material = GetFaceBrace(length, width, tol);
            }

            return material;
        }

        public Material GetFaceBrace(double length, double height, double tol = 25)
        {
            if (FaceBraces.IsNullOrEmpty())
            {
                return null;
            }

            // First pass matches length and height, and the closest length ratio wins among
            // several candidates.
            Material material = FaceBraces.Where(x => x.LengthEquals(length, tol) && x.HeightEquals(height, tol)).OrderBy(x => x.GetLengthDiffRatio(length)).FirstOrDefault();

            if (material == null)
            {
                // Second pass matches the requested height against the brace's width.
                material = FaceBraces.Where(x => x.LengthEquals(length, tol) && x.WidthEquals(height, tol)).OrderBy(x => x.GetLengthDiffRatio(length)).FirstOrDefault();
            }

            if (material == null)
            {
                // Last pass swaps length and height and takes the first match in priority order,
                // with no closeness ranking.
                material = FaceBraces.FirstOrDefault(x => x.LengthEquals(height, tol) && x.HeightEquals(length, tol));
            }


            return material;
        }


        /// <summary>
        /// Each width is raised to at least PlankMinWidth before the minimum per plank type is
        /// taken. A missing width becomes its default before that raise.
        /// </summary>
        public Dictionary<PlankType, FX> MinPlankWidths => Planks.ToDictionary(x => x.Key, y => y.Min(x => FxValueExtensions.Max(AppSettings.Default.PlankMinWidth, x.Width.GetValueOrDefault())));

        /// <summary>
        /// The overall minimum is also capped at PlankMinWidth, so the result never exceeds that
        /// setting.
        /// </summary>
        public FX MinPlankWidth => MinPlankWidths.Min(x => x.Value).Min(AppSettings.Default.PlankMinWidth);

        public double GetMinPlankWidth(PlankType plankType, double plankLength)
        {
            // Materials without a width are skipped. When none remain, DefaultIfEmpty makes the
            // result 0.
            return GetPlankMaterials(plankType, plankLength).Where(x => x.Width.HasValue).Select(x => x.Width.Result(0)).DefaultIfEmpty().Min();
        }

        public IEnumerable<Material> GetPlankMaterials(PlankType plankType, double plankLength)
        {
            // Wood and web-valve planks get a wide -50 to 500 window, and other types get
            // IntervalD._1in. The overload below picks those two types by overhang rules instead,
            // so the window only affects other types.
            IntervalD lengthTol = plankType == PlankType.Wood || plankType == PlankType.WebValve ? new IntervalD(-50, 500) : IntervalD._1in;

            return GetPlankMaterials(plankType, plankLength, lengthTol);
        }

        public IEnumerable<Material> GetPlankMaterials(PlankType plankType, double plankLength, IntervalD lengthTol, PlankSelection fitType = PlankSelection.Any)
        {
            IEnumerable<Material> materials;
            // Wood and web-valve planks are picked by overhang. Every other type is picked by
            // length within lengthTol from the Planks lookup.
            if (plankType == PlankType.Wood)
            {
                materials = GetWoodPlanks(plankLength);
            }
            else if (plankType == PlankType.WebValve)
            {
                materials = GetSteelBattens(plankLength);
            }
            else
            {
                materials = (Planks[plankType]).GetMaterialsByLength(plankLength, lengthTol);
            }

            if (materials.IsNullOrEmpty())
            {
                return Enumerable.Empty<Material>();
            }

            IEnumerable<Material> result;
            // Best puts the widest plank first and then sorts by priority. MatchWidth keeps only
            // the widest width present, sorted by priority. Any puts priority first and width
            // second.
            if (fitType == PlankSelection.Best)
            {
                result = materials.OrderByDescending(x => x.Width.Result()).ThenBy(x => x.ActivePriority);
            }
            else if (fitType == PlankSelection.MatchWidth)
            {
                // FirstOrDefault cannot be null here because the empty case returned above.
                result = materials.GroupBy(x => x.Width.Result()).OrderByDescending(x => x.Key).FirstOrDefault().OrderBy(x => x.ActivePriority);
            }
            else
            {
                result = materials.OrderBy(x => x.ActivePriority).ThenByDescending(x => x.Width.Result());
            }

            return result;
        }

        public IEnumerable<Material> GetWoodPlanks(double bayLength, FX? minOverhang = null, FX? maxOverhang = null)
        {
            if (Planks[PlankType.Wood].IsNullOrEmpty())
            {
                return Enumerable.Empty<Material>();
            }

            // The minimum overhang per end is the larger of the setting and 5% of the bay.
            // Example: bay 2000, minimum setting 100 and maximum setting 300 give min = max(100,
            // 100) = 100, so a plank must be 2200 to 2600 long.
            double min = Math.Max((minOverhang ?? SettingsManager.WoodPlankMinOverhang).Result(0), bayLength * .05);
            double max = (maxOverhang ?? SettingsManager.WoodPlankMaxOverhang).Result(0);

            // The first filter checks the overhang at both ends together against 2 × min. The
            // second checks one end's share against max.
            return Planks[PlankType.Wood].Where(x => x.ActualOrLength.Result() - bayLength >= 2 * min).Where(x => (x.ActualOrLength.Result() - bayLength) / 2 <= max).OrderBy(x => x.ActivePriority).ThenByDescending(x => x.Width.Result());
        }
        public IEnumerable<Material> GetSteelBattens(double bayLength, FX? minOverhang = null, FX? maxOverhang = null)
        {
            if (Planks[PlankType.WebValve].IsNullOrEmpty())
            {
                return Enumerable.Empty<Material>();
            }

            // Battens use the wood plank overhang settings and the same 5% rule.
            double min = Math.Max((minOverhang ?? SettingsManager.WoodPlankMinOverhang).Result(0), bayLength * .05);
            double max = (maxOverhang ?? SettingsManager.WoodPlankMaxOverhang).Result(0);

            return Planks[PlankType.WebValve].Where(x => x.ActualOrLength.Result() - bayLength >= 2 * min).Where(x => (x.ActualOrLength.Result() - bayLength) / 2 <= max).OrderBy(x => x.ActivePriority).ThenByDescending(x => x.Width.Result());
        }        
        
        public Material GetAccessDeck(double length, PlankType plankType, IntervalD tol, bool withBuiltinLadder = false)
        {
            // Collects decks from the three access-deck groups in this order, then keeps those
            // within tol of the length.
            IEnumerable<Material> materials = GetMaterials(MaterialGroup.AccessDeck,
                                                           MaterialGroup.AccessDeck_AdaptableLoad,
                                                           MaterialGroup.AccessDeck_1in);

            materials = materials.GetMaterialsByLength(length, tol);

            Material material = null;
            if (withBuiltinLadder)
            {
                // Plank type is matched by whether the deck's plank type name contains the
                // requested name.
                material = materials.Where(x => x.HasOptionValue("Ladder", false) && MaterialHelper.GetPlankType(x).ToString().HasString(plankType.ToString())).OrderBy(x => x.ActivePriority).GetFirst();

                if (material == null)
                {
                    // Next, any deck with the ladder option is taken, whatever its plank type.
                    material = materials.Where(x => x.HasOptionValue("Ladder", false)).OrderBy(x => x.ActivePriority).GetFirst();
                }

                if (material == null)
                {
                    // Only warns. The search goes on below for an ordinary deck.
                    DbContextManager.Default.Notifications.AddWarning("Unable to find hatch type deck with built-in ladder. A regular hatch-type deck will be used instead");
                }
            }

            if (material == null)
            {
                material = materials.Where(x => MaterialHelper.GetPlankType(x).ToString().HasString(plankType.ToString())).OrderBy(x => x.ActivePriority).GetFirst();
            }

            // If no deck matches the plank type, the top-priority deck of the right length is
            // returned, or null when none exists.
            return material ?? materials.OrderBy(x => x.ActivePriority).GetFirst();
        }
    }
}
