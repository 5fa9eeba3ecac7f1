using DesignByContract;
using WebService.Models;
namespace CustomClasses
{
    /// <summary>
    /// Converts between MachineModel and bytes in either of two formats, chosen by
    /// InternalSettings.UseCompressedMachineFormat.
    /// </summary>
    internal class RobotFormatUtility
    {
        /// <summary>
		/// Builds the array.
		/// </summary>
		/// <returns>The array.</returns>
		public static byte[] BuildArray(MachineModel model)
        {
            Check.Require(model != null, "MachineModel null");

            // Both directions must see the same setting, or the data written cannot be read back.
            if (InternalSettings.UseCompressedMachineFormat)
            {
                return KK91CompressedMachineModel.BuildFromMachineModel(model).compressedData;
            }

            return model.GetCompressedRobotData();
        }


        /// <summary>
        /// Builds the machine model.
        /// </summary>
        /// <param name="byteArray">Byte array.</param>
        public static MachineModel BuildMachineModel(byte[] byteArray)
        {
            Check.Require(byteArray != null, "byte array null");

            if (InternalSettings.UseCompressedMachineFormat)
            {
                return KK91CompressedMachineModel.BuildMachineModel(byteArray);
            }

            return new MachineModel(byteArray);
        }
    }
}
