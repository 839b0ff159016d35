/*
 * xUnit tests that write small fake MP3 files into a temporary folder and check how MP3Tag reads
 * tags, writes them and names genres. Each test instance gets its own random folder, created in
 * the constructor and deleted with its contents in Dispose. makeFile writes song.mp3 and reads it
 * back through readBack, and the write tests call updateMP3Tag and then reread the file to check
 * what was stored.
 */
namespace SYVILIA.MP3Lib.Tests {

using System;
using System.IO;
using System.Text;
using Xunit;


	public class MP3TagTests : IDisposable
	{
		private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public MP3TagTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		// 172 bytes of audio, then an ID3v1.1 tag built byte by byte when tagged
		private MP3 makeFile(bool tagged)
		{
			// Every byte starts as 0xFF; for a tag, bytes 172 to 299 are zeroed first so field
			// padding and byte 297 are 0, leaving 7 at 298 as the track and 17 at 299 as the
			// genre.
			byte[] content = new byte[300];
			for (int x = 0; x < content.Length; x++)
				content[x] = 0xFF;

			if (tagged)
			{
				Array.Clear(content, 172, 128);
				put(content, 172, "TAG");
				put(content, 175, "Title");
				put(content, 205, "Artist");
				put(content, 235, "Album");
				put(content, 265, "1999");
				put(content, 269, "Comment");
				content[298] = 7;
				content[299] = 17;
			}
			File.WriteAllBytes(Path.Combine(folder, "song.mp3"), content);
			return readBack();
		}

		private static void put(byte[] content, int at, string text)
		{
			Encoding.ASCII.GetBytes(text).CopyTo(content, at);
		}

		private MP3 readBack()
		{
			MP3 mp3 = new MP3(folder, "song.mp3");
			MP3Tag.readMP3Tag(ref mp3);
			return mp3;
		}

		private long fileLength()
		{
			return new FileInfo(Path.Combine(folder, "song.mp3")).Length;
		}

		[Fact]
		public void genreIsNamedFromItsID()
		{
			Assert.Equal("Blues", MP3Tag.getGenreFromID(0));
			Assert.Equal("Hard Rock", MP3Tag.getGenreFromID(79));
			Assert.Equal("Synthpop", MP3Tag.getGenreFromID(147));
			Assert.Equal(string.Empty, MP3Tag.getGenreFromID(148));
		}

		[Fact]
		public void readGivesEachFieldOfATag()
		{
			MP3 mp3 = makeFile(true);

			Assert.True(mp3.hasID3Tag);
			Assert.Equal("Title", mp3.id3Title);
			Assert.Equal("Artist", mp3.id3Artist);
			Assert.Equal("Album", mp3.id3Album);
			Assert.Equal("1999", mp3.id3Year);
			Assert.Equal("Comment", mp3.id3Comment);
			Assert.Equal(7, mp3.id3TrackNumber);
			Assert.Equal(17, mp3.id3Genre);
		}

		[Fact]
		public void readWithoutTagGivesEmptyFields()
		{
			MP3 mp3 = makeFile(false);

			Assert.False(mp3.hasID3Tag);
			Assert.Equal("", mp3.id3Title);
			Assert.Equal("", mp3.id3Comment);
			Assert.Equal(0, mp3.id3Genre);
		}

		[Fact]
		public void writeAppendsATagToAnUntaggedFile()
		{
			MP3 mp3 = makeFile(false);
			mp3.id3Title = "New Title";
			mp3.id3Artist = "New Artist";
			mp3.id3Album = "Album Début";
			mp3.id3Year = "2004";
			mp3.id3Comment = "New Comment";
			mp3.id3TrackNumber = 3;
			mp3.id3Genre = 79;
			MP3Tag.updateMP3Tag(ref mp3);

			// 300 untagged bytes plus a 128-byte tag give 428; the tag starts at 300, so the album
			// starts at 363 and its 'é' lands at 370, stored as the single byte 0xE9.
			Assert.Equal(428, fileLength());
			Assert.Equal(0xE9, File.ReadAllBytes(Path.Combine(folder, "song.mp3"))[370]);
			MP3 stored = readBack();
			Assert.True(stored.hasID3Tag);
			Assert.Equal("New Title", stored.id3Title);
			Assert.Equal("New Artist", stored.id3Artist);
			Assert.Equal("Album Début", stored.id3Album);
			Assert.Equal("2004", stored.id3Year);
			Assert.Equal("New Comment", stored.id3Comment);
			Assert.Equal(3, stored.id3TrackNumber);
			Assert.Equal(79, stored.id3Genre);
		}

		[Fact]
		public void writeOverwritesAnExistingTagInPlace()
		{
			MP3 mp3 = makeFile(true);
			mp3.id3Title = "Other";
			MP3Tag.updateMP3Tag(ref mp3);

			// Length stays 300 because the tag is replaced where it is; the artist survives
			// because mp3 still holds the values read from the file.
			Assert.Equal(300, fileLength());
			MP3 stored = readBack();
			Assert.Equal("Other", stored.id3Title);
			Assert.Equal("Artist", stored.id3Artist);
		}

		[Fact]
		public void writeCleansAndCutsTheFields()
		{
			MP3 mp3 = makeFile(true);
			mp3.id3Title = "It's 100%, \"live\"";
			mp3.id3Artist = new string('a', 31);
			mp3.id3Album = new string('b', 31);
			mp3.id3Year = "19999";
			mp3.id3Comment = new string('c', 29);
			MP3Tag.updateMP3Tag(ref mp3);

			MP3 stored = readBack();
			// The test expects the apostrophe, percent sign, comma and quotes to be dropped or
			// blanked, text fields cut to 30 characters, the year to 4 and the comment to 28.
			Assert.Equal("Its 100  live", stored.id3Title);
			Assert.Equal(new string('a', 30), stored.id3Artist);
			Assert.Equal(new string('b', 30), stored.id3Album);
			Assert.Equal("1999", stored.id3Year);
			Assert.Equal(new string('c', 28), stored.id3Comment);

			// A year that is not digits is expected to be replaced by the current year.
			mp3.id3Year = "nine";
			MP3Tag.updateMP3Tag(ref mp3);
			Assert.Equal(DateTime.Now.Year.ToString(), readBack().id3Year);
		}
	}
}
