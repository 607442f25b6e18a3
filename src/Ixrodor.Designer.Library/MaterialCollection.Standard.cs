/*
 * Collection of Material models paired with MaterialData, whose constructors set UseMasterDb; it
 * defaults to true.
 */
using Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
   public class MaterialCollection : DbEntityModelCollection<Material, MaterialData>
   {
      public MaterialCollection()
      {
         UseMasterDb = true;
      }

      /// <summary>
      /// Lets callers pass false instead of taking the parameterless default.
      /// </summary>
      public MaterialCollection(bool useMasterDb)
      {
         UseMasterDb = useMasterDb;
      }
   }
}
