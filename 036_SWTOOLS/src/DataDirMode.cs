/*
 * Names the two data directory modes, Common and Private.
 */
namespace SWTOOLS
{
    public enum DataDirMode { Common, Private }
}
