namespace Ixrodor.Designer.Math3D
{
    // imported with "using static" by BoilerBuilder; none of its members is used
    public static class XYZ
    {
    }
}
