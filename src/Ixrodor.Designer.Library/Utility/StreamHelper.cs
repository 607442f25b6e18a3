using System.IO;

namespace Ixrodor.Designer.Library.Utility
{
  public static class StreamHelper
  {
    public static void CopyStream(Stream source, Stream target) {
      var buffer = new byte[4096];
      var count = 0;
      while ((count = source.Read(buffer, 0, 4096)) > 0) {
        target.Write(buffer, 0, count);
      }
      source.Close();
      target.Close();
    }
  }
}
