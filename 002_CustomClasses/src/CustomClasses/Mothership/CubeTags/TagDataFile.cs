/*
 * Describes one tag file's XML contents, a priority and the cube ids it covers, and can write a
 * sample file.
 */
using System.IO;
using System.Xml.Serialization;

namespace CustomClasses.Mothership.CubeTags
{
	public class TagDataFile
	{
		/// <summary>
		/// The loader fills this from the file name, so the sample's "Test" is not written.
		/// </summary>
		[XmlIgnore]
		public string TagName;
        public int priority;
        public uint[] CubeIds;

		internal static void CreateExampleFile(string path)
		{
			TextWriter outputFile = new StreamWriter(path);
            var desc = new TagDataFile();
            desc.CubeIds = new uint[] { 227205318 };
            desc.TagName = "Test";

			try
			{
				var serializer = new XmlSerializer(typeof(TagDataFile));
				serializer.Serialize(outputFile, desc);
				outputFile.Close();
			}
			catch (System.Exception _)
			{
				Utility.Console.LogError(_);
			}
		}
	}
}
