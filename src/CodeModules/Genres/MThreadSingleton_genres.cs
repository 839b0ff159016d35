/*
 * Maps ID3v1 genre numbers to genre names through one lazily created shared object. Callers get it
 * from Instance, which builds it on first use under a lock. They then call getGenreFromID, which
 * indexes the static name table and gives an empty string for IDs outside it.
 */
namespace SYVILIA.Genres {

using System;


	public class MThreadSingleton_genres
	{
		/// <summary>
		/// volatile so a thread reading instance outside the lock sees a fully built object, not a
		/// reference published before its constructor finished.
		/// </summary>
		private static volatile MThreadSingleton_genres instance;
		private static object syncRoot = new Object();

		// ID3v1 genres, index = genre ID (0 to 147)
		private static readonly string[] genres = new string[]
		{
			"Blues", "Classic Rock", "Country", "Dance", "Disco", "Funk", "Grunge", "Hip-Hop", "Jazz",
			"Metal", "New Age", "Oldies", "Other", "Pop", "R&B", "Rap", "Reggae", "Rock", "Techno",
			"Industrial", "Alternative", "Ska", "Death Metal", "Pranks", "Soundtrack", "Euro-Techno",
			"Ambient", "Trip-Hop", "Vocal", "Jazz+Funk", "Fusion", "Trance", "Classical", "Instrumental",
			"Acid", "House", "Game", "Sound Clip", "Gospel", "Noise", "AlternRock", "Bass", "Soul", "Punk",
			"Space", "Meditative", "Instrumental Pop", "Instrumental Rock", "Ethnic", "Gothic", "Darkwave",
			"Techno-Industrial", "Electronic", "Pop-Folk", "Eurodance", "Dream", "Southern Rock", "Comedy",
			"Cult", "Gangsta", "Top 40", "Christian Rap", "Pop/Funk", "Jungle", "Native American",
			"Cabaret", "New Wave", "Psychedelic", "Rave", "Showtunes", "Trailer", "Lo-Fi", "Tribal",
			"Acid Punk", "Acid Jazz", "Polka", "Retro", "Musical", "Rock & Roll", "Hard Rock", "Folk",
			"Folk-Rock", "National Folk", "Swing", "Fast Fusion", "Bebob", "Latin", "Revival", "Celtic",
			"Bluegrass", "Avantgarde", "Gothic Rock", "Progressive Rock", "Psychedelic Rock",
			"Symphonic Rock", "Slow Rock", "Big Band", "Chorus", "Easy Listening", "Acoustic", "Humour",
			"Speech", "Chanson", "Opera", "Chamber Music", "Sonata", "Symphony", "Booty Bass", "Primus",
			"Porn Groove", "Satire", "Slow Jam", "Club", "Tango", "Samba", "Folklore", "Ballad",
			"Power Ballad", "Rhythmic Soul", "Freestyle", "Duet", "Punk Rock", "Drum Solo", "A capella",
			"Euro-House", "Dance Hall", "Goa", "Drum & Bass", "Club-House", "Hardcore", "Terror", "Indie",
			"BritPop", "Negerpunk", "Polsk Punk", "Beat", "Christian Gangsta Rap", "Heavy Metal",
			"Black Metal", "Crossover", "Contemporary Christian", "Christian Rock", "Merengue", "Salsa",
			"Thrash Metal", "Anime", "JPop", "Synthpop"
		};

		/// <summary>
		/// Private so Instance is the only way to get an object.
		/// </summary>
		private MThreadSingleton_genres()
		{
		}

		public static MThreadSingleton_genres Instance
		{
			get
			{
				// The unlocked check skips the lock once the object exists; the check inside the
				// lock stops two threads that both saw null from each building one.
				if (instance == null)
				{
					lock (syncRoot)
					{
						if (instance == null)
							instance = new MThreadSingleton_genres();
					}
				}
				return instance;
			}
		}

		public string getGenreFromID( int GenreID )
		{
			// IDs below zero, or at or past the table's length, give an empty string instead of
			// throwing.
			if (GenreID < 0 || GenreID >= genres.Length)
				return string.Empty;

			return genres[GenreID];
		}
	}
}
