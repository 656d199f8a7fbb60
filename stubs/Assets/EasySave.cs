// Stand-in for Easy Save 2 (ES2, a store asset): "file?tag=name" identifiers; each file is a JSON object
// of tags in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ES2
{
	static void Split(string identifier, out string file, out string tag)
	{
		int q = identifier.IndexOf('?');
		file = q < 0 ? identifier : identifier.Substring(0, q);
		tag = q < 0 ? "" : identifier.Substring(q + 1).Replace("tag=", "");
		file = Path.Combine(StandIn.Settings.DataFolder, "ES2", file.Replace('/', '_').Replace('\\', '_'));
	}

	static JsonObject Read(string file)
	{
		return File.Exists(file) ? (JsonObject)JsonNode.Parse(File.ReadAllText(file)) : new JsonObject();
	}

	static void Write<T>(string identifier, T value)
	{
		Split(identifier, out string file, out string tag);
		JsonObject all = Read(file);
		all[tag] = JsonSerializer.SerializeToNode(value);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, all.ToJsonString());
	}

	public static void Save<T>(T param, string identifier) { Write(identifier, param); }
	public static void Save<T>(List<T> param, string identifier) { Write(identifier, param); }

	public static T Load<T>(string identifier)
	{
		Split(identifier, out string file, out string tag);
		JsonNode node = Read(file)[tag];
		if (node == null) throw new KeyNotFoundException("ES2: no data for " + identifier);
		return node.Deserialize<T>();
	}

	public static List<T> LoadList<T>(string identifier) { return Load<List<T>>(identifier); }

	public static bool Exists(string identifier)
	{
		Split(identifier, out string file, out string tag);
		return File.Exists(file) && (tag.Length == 0 || Read(file).ContainsKey(tag));
	}

	public static void Delete(string identifier)
	{
		Split(identifier, out string file, out string tag);
		if (!File.Exists(file)) return;
		if (tag.Length == 0) { File.Delete(file); return; }
		JsonObject all = Read(file);
		all.Remove(tag);
		File.WriteAllText(file, all.ToJsonString());
	}
}
