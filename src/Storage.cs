using System.IO;
using System.Xml.Serialization;

/// Turns save data into XML text and back.
public static class Storage
{
	public static string SerializeToString<T>(T value)
	{
		var writer = new StringWriter();
		new XmlSerializer(typeof(T)).Serialize(writer, value);
		return writer.ToString();
	}

	public static T Deserialize<T>(string data)
	{
		return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(data));
	}
}
