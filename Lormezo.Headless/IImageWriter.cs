namespace Lormezo.Headless;

/// <summary>
/// Writes frame captures to disk.
/// </summary>
public interface IImageWriter
{
	/// <summary>
	/// Saves <paramref name="image"/> as a PNG file at <paramref name="path"/>, creating any missing
	/// directories.
	/// </summary>
	/// <param name="image">The image to save.</param>
	/// <param name="path">The file path; relative paths resolve against the working directory.</param>
	void SavePng(Content.Image image, string path);
}
