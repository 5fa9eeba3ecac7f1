/*
 * Holds vanillaInners, a fixed table of eighteen uint values shared through a static field.
 */
namespace CustomClasses
{
    class InnerColliderPatcherHelper
    {
        /// <summary>
        /// readonly fixes only the array reference; its elements can still be changed by code in
        /// the assembly.
        /// </summary>
        internal static readonly uint[] vanillaInners = new[]
        {
            445857183U,
            314459661U,
            3559488176U,
            2292045362U,
            1478755203U,
            3293765065U,
            1730552257U,
            2704279673U,
            1664400308U,
            3737084984U,
            1717894314U,
            1772266812U,
            3514383790U,
            3558861316U,
            140476067U,
            1661086464U,
            3920646105U,
            4181414569U,
        };
    }
}
