/*
 * Replacement for the Highscores2 library's score storage, which is not to be had: the scores live
 * in one text file in the game's own folder, one score a line, best first when asked for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Highscores2
{
    /// <summary>
    /// Keeps high scores in a list in memory and in a tab-separated text file beside the program,
    /// one score per line. Attach creates the single shared Storage. StartLoading refills the list
    /// from the file and raises LoadComplete before it returns. AddHighscore appends a score,
    /// raises HighscoresChanged and, while Autosave is set, rewrites the whole file through
    /// StartSaving. QueryHighscores keeps the scores that match every non-null argument, highest
    /// first.
    /// </summary>
    public delegate void HighscoreEventHandler(object sender, HighscoreEventArgs e);

    public class HighscoreEventArgs : EventArgs
    {
    }

    public static class Timing
    {
        public static long NowTicks
        {
            get { return DateTime.Now.Ticks; }
        }
    }

    public class Highscore
    {
        private DateTime date;
        private string gamertag;
        private string info;
        private int score;
        private int number;
        private string data;

        public Highscore(DateTime date, string gamertag, string info, int score, int number, string data)
        {
            this.date = date;
            this.gamertag = gamertag;
            this.info = info;
            this.score = score;
            this.number = number;
            this.data = data;
        }

        public string Gamertag
        {
            get { return gamertag; }
        }

        public int Score
        {
            get { return score; }
        }

        internal bool Matches(string gamertag, string info, int? number, string data)
        {
            return (gamertag == null || gamertag == this.gamertag) && (info == null || info == this.info)
                && (number == null || number == this.number) && (data == null || data == this.data);
        }

        internal string ToLine()
        {
            return string.Join("\t", date.Ticks, gamertag, info, score, number, data);
        }

        internal static Highscore FromLine(string line)
        {
            string[] f = line.Split('\t');
            return new Highscore(new DateTime(long.Parse(f[0])), f[1], f[2], int.Parse(f[3]), int.Parse(f[4]), f[5]);
        }
    }

    public class Storage
    {
        private static Storage instance;
        private static bool autosave;
        private List<Highscore> highscores = new List<Highscore>();

        public event EventHandler HighscoresChanged;
        public event EventHandler LoadComplete;
        public event EventHandler SaveComplete;
        public event EventHandler UserRefusedStorage;
        public event HighscoreEventHandler NewHighscoreFound;

        public static Storage Instance
        {
            get { return instance; }
        }

        public static bool Autosave
        {
            get { return autosave; }
            set { autosave = value; }
        }

        private static string FilePath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Highscores.txt"); }
        }

        public static Storage Attach(Game game, bool selectStorage)
        {
            if (instance == null)
                instance = new Storage();
            return instance;
        }

        /// <summary>
        /// Reads the saved scores; this storage is always there, so it always answers true.
        /// </summary>
        public bool StartLoading()
        {
            highscores.Clear();
            if (File.Exists(FilePath))
                highscores.AddRange(File.ReadAllLines(FilePath).Where(l => l.Length > 0).Select(Highscore.FromLine));
            if (LoadComplete != null)
                LoadComplete(this, EventArgs.Empty);
            return true;
        }

        public void ReselectStorage()
        {
            StartLoading();
        }

        public void StartSaving()
        {
            File.WriteAllLines(FilePath, highscores.Select(h => h.ToLine()));
            if (SaveComplete != null)
                SaveComplete(this, EventArgs.Empty);
        }

        public void AddHighscore(Highscore highscore, bool network)
        {
            highscores.Add(highscore);
            if (HighscoresChanged != null)
                HighscoresChanged(this, EventArgs.Empty);
            if (autosave)
                StartSaving();
        }

        /// <summary>
        /// The stored scores best first, at most count of them; each argument that is not null must
        /// equal the value in the same place of the Highscore constructor.
        /// </summary>
        public Highscore[] QueryHighscores(string gamertag, string info, int? number, string data, int count)
        {
            return highscores.Where(h => h.Matches(gamertag, info, number, data))
                .OrderByDescending(h => h.Score).Take(count).ToArray();
        }
    }
}
