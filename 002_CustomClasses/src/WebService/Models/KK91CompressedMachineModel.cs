namespace WebService.Models
{
    /// <summary>
    /// A robot in the compressed machine format: the model's compressed robot data.
    /// </summary>
    internal sealed class KK91CompressedMachineModel
    {
        public readonly byte[] compressedData;

        KK91CompressedMachineModel(byte[] compressedData)
        {
            this.compressedData = compressedData;
        }

        public static KK91CompressedMachineModel BuildFromMachineModel(MachineModel model)
        {
            return new KK91CompressedMachineModel(model.GetCompressedRobotData());
        }

        public static MachineModel BuildMachineModel(byte[] compressedData)
        {
            return new MachineModel(compressedData);
        }
    }
}
