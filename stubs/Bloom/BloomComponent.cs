// Stands in for the BloomComponent of the XNA Bloom Postprocess sample, which is not in the
// repository. Game1 only declares a field of this type and never creates it, so it is empty here.
namespace BloomPostprocess
{
    public class BloomComponent
    {
    }
}
