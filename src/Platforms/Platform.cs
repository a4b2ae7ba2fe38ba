/*
 * Target platforms: VR, PC, Mobile, or All, which the MobileScene stages use.
 */
namespace WelmeLin.Platforms
{
    public enum Platform
    {
        VR,
        PC,
        Mobile,
        All
    }
}
