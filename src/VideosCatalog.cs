/*
 * XML model of a video catalog: a catalog root holding appInfo and a videos list of singlevideo
 * entries. id and title are attributes, and the other fields become child elements. Save writes a
 * file, while Load and LoadFromText read one back.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class SingleVideo{
	[XmlAttribute("id")]
	public string id;
	[XmlAttribute("title")]
	public string title;


	public string description;
	public string picturePath;
	public string videoPath;
	public string videoLength;
	public string videoSize;
	public string videoStereo;
}


[XmlRoot("catalog")]
public class VideosCatalog{
	public string appInfo;
	[XmlArray("videos")]
	[XmlArrayItem("singlevideo")]
	public SingleVideo[] videos;

	public void Save(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(VideosCatalog));
		// FileMode.Create overwrites any existing file at path.
		using(FileStream stream = new FileStream(path, FileMode.Create))
		{
			serializer.Serialize(stream, this);
		}
	}

	public static VideosCatalog Load(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(VideosCatalog));
		using(FileStream stream = new FileStream(path, FileMode.Open))
		{
			return serializer.Deserialize(stream) as VideosCatalog;
		}
	}

	//Loads the xml directly from the given string.
	public static VideosCatalog LoadFromText(string text) 
	{
		XmlSerializer serializer = new XmlSerializer(typeof(VideosCatalog));
		// Malformed XML makes Deserialize throw rather than return null.
		return serializer.Deserialize(new StringReader(text)) as VideosCatalog;
	}

}
