/*
 * Keeps an in-memory list of parts read from the LiteDB repository through DbContextManager,
 * filtered by Criteria, and writes changes back by deleting removed or flagged entities and saving
 * dirty ones. Queries merge the resolved assembly's parts with this collection's items and filter
 * them by part class, related bay element or creation time. Tube and clamp helpers build parts
 * from PartInfo and add them through AddItem, which stamps the assembly id. BuildObjectTree needs
 * Items loaded first.
 */
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
    public class PartCollection : DbEntityModelCollection<Part, PartData>, IDisposable
    {
        /// <summary>
        /// Explicit assembly; while null, the Assembly property falls back to the context's active
        /// assembly.
        /// </summary>
        private Assembly _assembly;

        #region Properties

        public Assembly Assembly
        {
            // Resolved on every read, so an unset collection follows whichever assembly is active
            // at that moment.
            get { return _assembly ?? DbContextManager.Default.ActiveAssembly; }
            set { _assembly = value; }
        }

        /// <summary>
        /// This and the two properties below return null when no assembly resolves.
        /// </summary>
        public ConceptModel ConceptModel => Assembly?.ConceptModel;

        public ResultNotifications Notifications => Assembly?.Notifications;

        public MaterialList MaterialLookup => Assembly?.MaterialLookup;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Releases the loaded parts.
        /// </summary>
        public void Dispose() => Clear();

        /// <summary>
        /// Replaces the items with the stored parts matching Criteria, wrapping each PartData and
        /// adding it through AddItem so it gets the assembly id.
        /// </summary>
        public override void Load()
        {
            Items.Clear();

            // A null filter becomes a match-all predicate and stays in Criteria for later loads.
            if (Criteria == null)
                Criteria = x => true;

            foreach (var entity in DbContextManager.Default.GetRepository().Parts.Where(Criteria).ToEnumerable())
            {
                AddItem(Part.CreateFrom(entity));
            }
            // Freshly read parts must not count as pending changes for Save.
            MarkClean(true);
        }

        /// <summary>
        /// Retrieve parts with the provided filter criteria
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<Part> FetchParts(Func<Part, bool> predicate)
        {
            // ToList materialises the matches before Dispose clears the items; a deferred Where
            // would otherwise run over an empty list.
            using (PartCollection parts = new PartCollection())
            {
                parts.Load();
                return parts.Items.Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Retrieve all parts of a certain class
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static IEnumerable<Part> FetchPartsOfType(PartGroups group)
        {
            using (PartCollection parts = new PartCollection())
            {
                parts.Load();
                return parts.GetPartsOfType(group);
            }
        }

        /// <summary>
        /// Deletes before saving; Union merges parts flagged deleted with removed parts so one in
        /// both is deleted once, and only dirty parts not flagged deleted are saved.
        /// </summary>
        public override void Save()
        {
            var toSave = Items
                .Where(x => !x.IsDeleted && x.IsDirty).ToList();
            var deleted = Items.Where(x => x.IsDeleted).Select(x => x.Entity)
              .Union(RemovedItems.Select(x => x.Entity));
            var repo = DbContextManager.Default.GetRepository();
            var collection = repo.Database.GetCollection<PartData>();
            // Entities without an id are skipped, since Delete is keyed by id.
            foreach (var part in deleted.Where(x => x?.id != null))
            {
                repo.Delete<PartData>(part.id);
            }
            foreach (var entity in toSave)
            {
                entity.Save();
            }

            // Keeps the next Save from deleting the same ids again.
            RemovedItems.Clear();
            MarkClean(true);
        }


        /// <summary>
        /// Union drops a part present both in the assembly and here, as judged by Part's equality.
        /// </summary>
        private IEnumerable<Part> GetAllParts()
        {
            return Assembly.Parts.GetItems().Union<Part>(GetItems());
        }

        public IEnumerable<Part> GetPartsOfType(PartGroups group)
        {
            // Matches when either the part's own class or its base class equals the group.
            return GetAllParts().Where(x => (x.PartClass == group) || (x.GetPartClassBase() == group));
        }

        public IEnumerable<Part> GetRelatedParts(IBayElementModel element)
        {
            return element.GetRelatedParts(GetAllParts());
        }

        public IEnumerable<Part> GetRelatedParts(IBayElementModel element, PartGroups group)
        {
            return element.GetRelatedParts(GetAllParts()).Where(x => (x.PartClass == group) || (x.GetPartClassBase() == group));
        }

        /// <summary>
        /// Retrieve the most recent added parts of a specific class
        /// </summary>
        /// <param name="group"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IEnumerable<Part> GetLastPartsOfType(PartGroups group, int count)
        {
            // Newest first by the creation time in each part's Id; a count of zero yields nothing.
            return GetPartsOfType(group)
                .OrderByDescending(x => x.Id.CreationTime)
                .Take(count);
        }

        /// <summary>
        /// Retrieve the last added part of a specific type
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public Part GetLastPartOfType(PartGroups group)
        {
            return GetLastPartsOfType(group, 1).FirstOrDefault();
        }

        #region Item Methods

        public override void AddItem(Part item)
        {
            // Null parts are ignored; others get the assembly id, or null when no assembly
            // resolves.
            if (item == null)
                return;

            item.AssemblyId = Assembly?.Id;

            base.AddItem(item);
        }

        public override void AddItems(IEnumerable<Part> items)
        {
            foreach (var part in items)
            {
                part.AssemblyId = Assembly?.Id;
            }

            // Unlike AddItem, parts go straight into Items under a lock rather than through
            // base.AddItem.
            lock(Items)
            {
                Items.AddRange(items);
            }
        }

        /// <summary>
        /// Groups children by ParentId, finds each parent by Id among Items, then adds each child
        /// not yet listed and sets its parent. Children whose parent is not loaded stay unlinked,
        /// and the Contains check lets the method run again without duplicate links.
        /// </summary>
        public void BuildObjectTree()
        {
            var subs =
                Items.Where(x => x.ParentId != null)
                    .GroupBy(x => x.ParentId)
                    .ToDictionary(g => g.Key, g => g.ToList());
            var lookup = Items.ToLookup(x => x.Id);

            foreach (var group in subs)
            {
                // With duplicate Ids, the first item becomes the parent.
                var p = lookup[group.Key].FirstOrDefault();
                if (p != null)
                {
                    foreach (var sub in group.Value)
                    {
                        if (!p.ChildParts.Contains(sub))
                        {
                            p.ChildParts.AddItem(sub);
                            sub.SetParentPart(p);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first, each child before its subtree: if A has B and C, and B has D, the result is
        /// B, D, C.
        /// </summary>
        public static IEnumerable<Part> GetAllChildParts(Part part)
        {
            List<Part> cparts = new List<Part>();
            foreach(var child in part.ChildParts)
            {
                cparts.Add(child);
                if (!child.ChildParts.IsNullOrEmpty())
                    cparts.AddRange(GetAllChildParts(child));
            }
            return cparts;
        }

        public void AddClamp(Vector3 baseNode, 
                            Material clampMaterial, 
                            Part parentPart,
                            IBayElementModel relatedElement)
        {
            // The clamp takes the parent's side, or none without a parent.
            var modInfo = new PartInfo
            {
                startPoint = baseNode,
                material = clampMaterial,
                parentPart = parentPart,
                relatedElement = relatedElement,
                parentSide = parentPart?.ParentSide,
                partGroup = PartGroups.Clamp
            };

            AddClamp(modInfo);
        }

        public void AddClamp(PartInfo partInfo)
        {
            // Throws when the info or its material is null.
            if (partInfo?.material == null)
            {
                throw new ArgumentException("Clamp material cannot be null");
            }

            // Ending where it starts makes the clamp a single-point part.
            partInfo.endPoint = partInfo.startPoint;
            AddItem(partInfo.CreatePart());
        }

        public void AddTubeClamps(PartInfo partInfo, Material clampMaterial,
            PartGroups? group = null)
        {
            if (partInfo?.material == null)
            {
                throw new ArgumentException("Tube material cannot be null");
            }

            try
            {
                // Overwrites the caller's partGroup, defaulting to TubeHorizontal.
                partInfo.partGroup = group ?? PartGroups.TubeHorizontal;
                var tube = partInfo.CreatePart();
                tube.GroupTag = tube.Id.ToString();
                AddItem(tube);

                if (clampMaterial != null)
                {
                    var clampInfo = new PartInfo
                    {
                        startPoint = tube.StartPoint,
                        material = clampMaterial,
                        parentPart = tube,
                        relatedElement = partInfo.relatedElement,
                        partGroup = PartGroups.Clamp,
                        parentSide = partInfo.parentSide
                    };

                    // One PartInfo serves both clamps: first at the tube start, then at its end;
                    // AddClamp resets endPoint each time.
                    AddClamp(clampInfo);

                    clampInfo.startPoint = tube.EndPoint;
                    AddClamp(clampInfo);
                }
            }
            catch (Exception err)
            {
                // Failures after the material check are reported, not thrown, so an already added
                // tube stays in the collection.
                Notifications.AddError($"Error adding tube and clamps at {partInfo.GetElementAddress()}", err);
            }
        }

        private string DistToFx(double dist)
        {
            return DisplayUnits.ToFormula(dist, UnitType.Length);
        }

        #endregion Item Methods

        #endregion Methods
    }
}
