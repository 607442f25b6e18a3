/*
 * Declares an OptionsEntityBase subclass that adds no members of its own.
 */
namespace Ixrodor.Designer.Data
{
    public class DummyOptionsData : OptionsEntityBase
    {
    }
}
