/*
 * Command-line demo that reads one MP3 file's ID3 tag, optionally overwrites all seven fields from
 * the arguments and saves them, then prints the tag.
 */
namespace SYVILIA.MP3Lib.Example {

using System;
using SYVILIA.MP3Lib;


	public class Program
	{
		public static void Main(string[] args)
		{
			// Two arguments only read; nine also write.
			if (args.Length != 2 && args.Length != 9)
			{
				Console.WriteLine("usage: MP3TagExample <folder> <file> [title artist album year comment track genre]");
				return;
			}

			MP3 mp3 = new MP3(args[0], args[1]);
			MP3Tag.readMP3Tag(ref mp3);

			if (args.Length == 9)
			{
				mp3.id3Title = args[2];
				mp3.id3Artist = args[3];
				mp3.id3Album = args[4];
				mp3.id3Year = args[5];
				mp3.id3Comment = args[6];
				mp3.id3TrackNumber = byte.Parse(args[7]);
				mp3.id3Genre = byte.Parse(args[8]);
				MP3Tag.updateMP3Tag(ref mp3);

				// Re-reads from disk so the output shows what was saved, which can differ from the
				// arguments once the write cleans or cuts them.
				mp3 = new MP3(args[0], args[1]);
				MP3Tag.readMP3Tag(ref mp3);
			}

			Console.WriteLine("has tag: " + mp3.hasID3Tag);
			Console.WriteLine("title:   " + mp3.id3Title);
			Console.WriteLine("artist:  " + mp3.id3Artist);
			Console.WriteLine("album:   " + mp3.id3Album);
			Console.WriteLine("year:    " + mp3.id3Year);
			Console.WriteLine("comment: " + mp3.id3Comment);
			Console.WriteLine("track:   " + mp3.id3TrackNumber);
			Console.WriteLine("genre:   " + mp3.id3Genre + " " + MP3Tag.getGenreFromID(mp3.id3Genre));
		}
	}
}
