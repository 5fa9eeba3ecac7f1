/*
 * Defines the XML shape of one cube-description file: the target cube ids, a priority, optional
 * description text with its font size, and named stat entries. It can also write a sample file
 * that shows that shape.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CustomClasses.Mothership.CubeDescriptions
{
	public class DescriptionDataFile
	{
        public List<CubeStat> DisplayStats = new List<CubeStat>();
        public int Priority;
        public string Description;
        /// <summary>
        /// -1 means no font size was given.
        /// </summary>
        public int DescriptionFontSize = -1;
        public uint[] CubeIds;

		internal static void CreateExampleFile(string path)
		{
			// StreamWriter replaces any existing file at path with the serialized sample.
			TextWriter outputFile = new StreamWriter(path);
			var desc = new DescriptionDataFile();
            desc.Description = "Sample Text";
            desc.CubeIds = new uint[] { 227205318 };

            var s1 = new CubeStat();
            s1.Name = "STAT1";
            s1.Value = "420";
            var s2 = new CubeStat();
            s2.Name = "STAT2";
            s2.Value = "8000";
            desc.DisplayStats.Add(s1);
            desc.DisplayStats.Add(s2);

			try
			{
				var serializer = new XmlSerializer(typeof(DescriptionDataFile));
				serializer.Serialize(outputFile, desc);
				outputFile.Close();
			}
			catch(System.Exception _)
			{
				Utility.Console.LogError(_);
			}
		}

        public class CubeStat
        {
            [XmlAttribute]
            public string Name = "unknown";

            [XmlAttribute]
            public string Value = "unknown";

            /// <summary>
            /// When true the entry becomes a separator row and its Value is not shown.
            /// </summary>
            [XmlAttribute]
            public bool IsSeparator;
        }
	}
}
