using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The header of a level file (.goo): written first, followed by the scene data. The version it
/// carries is also the version of the scene data. Version 5 added the music and allow-edit flag,
/// version 8 the revision that tells whether a downloaded copy matches the server's.
/// </summary>
public class SFEditorLevelInfo
{
	public const int CurrentVersion = 8;

	public string Id = Guid.NewGuid().ToString();
	public string Name = "New Level";
	public string Description = string.Empty;
	public string AuthorName = string.Empty;
	public int Music = -1;
	public bool IsOwned = true;
	public bool AllowEdit;
	public int Revision;
	public int ThumbnailWidth = 256;
	public int ThumbnailHeight = 144;
	public byte[] ThumbnailData = new byte[0];

	// runtime only, filled from the server's list
	public bool IsRemote;
	public float AverageRating;
	public float Difficulty;

	/// <summary>
	/// Writes the header in the given version's layout (-1 = current). A current save by the level's
	/// owner counts as a new revision.
	/// </summary>
	public void Serialize(BinaryWriter writer, int version)
	{
		if (version == -1)
		{
			version = CurrentVersion;
			if (IsOwned)
			{
				Revision++;
			}
		}
		writer.Write(version);
		writer.Write(Id);
		writer.Write(Name);
		writer.Write(Description);
		writer.Write(AuthorName);
		writer.Write(IsOwned);
		if (version >= 5)
		{
			writer.Write(Music);
			writer.Write(AllowEdit);
		}
		if (version >= 8)
		{
			writer.Write(Revision);
		}
		writer.Write(ThumbnailWidth);
		writer.Write(ThumbnailHeight);
		writer.Write(ThumbnailData.Length);
		writer.Write(ThumbnailData);
	}

	/// <summary>
	/// Reads a header and returns its version; fields an older version lacks keep their defaults.
	/// </summary>
	public int Deserialize(BinaryReader reader)
	{
		int version = reader.ReadInt32();
		if (version < 1 || version > CurrentVersion)
		{
			throw new InvalidDataException("unknown level version " + version);
		}
		Id = reader.ReadString();
		Name = reader.ReadString();
		Description = reader.ReadString();
		AuthorName = reader.ReadString();
		IsOwned = reader.ReadBoolean();
		if (version >= 5)
		{
			Music = reader.ReadInt32();
			AllowEdit = reader.ReadBoolean();
		}
		if (version >= 8)
		{
			Revision = reader.ReadInt32();
		}
		ThumbnailWidth = reader.ReadInt32();
		ThumbnailHeight = reader.ReadInt32();
		ThumbnailData = reader.ReadBytes(reader.ReadInt32());
		return version;
	}

	public string GetFileName()
	{
		return Id + ".goo";
	}

	public string GetFullFileName()
	{
		return Application.persistentDataPath + "/" + GetFileName();
	}

	public bool IsDownloaded()
	{
		return File.Exists(GetFullFileName());
	}

	/// <summary>
	/// The owner's copy is the original; another user's copy is up to date when its revision is the
	/// one this header carries.
	/// </summary>
	public bool IsUpToDate()
	{
		if (IsOwned)
		{
			return true;
		}
		try
		{
			using (FileStream file = File.OpenRead(GetFullFileName()))
			{
				SFEditorLevelInfo local = new SFEditorLevelInfo();
				local.Deserialize(new BinaryReader(file));
				return local.Revision == Revision;
			}
		}
		catch (Exception)
		{
			return false;
		}
	}
}
