namespace Haiku.Engine
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;

    /// <summary>
    /// Raised with the component whose score list changed.
    /// </summary>
    public delegate void HighscoresChanged(HighscoreComponent sender);

    /// <summary>
    /// Receives the score being added.
    /// </summary>
    public delegate void AddScoreCallback(Highscore newHighScore);

    /// <summary>
    /// Keeps every event's local scores (the best of each gamer on this console) and global scores (the
    /// defaults, the local ones and those heard from other consoles). Scores are loaded once the storage
    /// device is ready, saved through StorageManager, and the global ones are swapped with other consoles
    /// in network sessions that carry the same session properties.
    /// </summary>
    public class HighscoreComponent : GameComponent
    {
        #region Constants

        /// <summary>
        /// Seconds between two searches for a session.
        /// </summary>
        private const float TimeBetweenSearches = 30.0f;

        /// <summary>
        /// Seconds spent in one session before leaving it to meet other consoles.
        /// </summary>
        private const float SessionLifetime = 60.0f;

        private const int MaxSessionGamers = 8;

        #endregion

        #region Fields

        private static HighscoreComponent instance;

        private NetworkSessionProperties sessionProperties;
        private string[] eventList;
        private Dictionary<string, List<int>> medalScores;
        private long minScore;
        private long maxScore;

        /// <summary>
        /// Both are keyed by event name and hold one score per gamer, the best.
        /// </summary>
        private Dictionary<string, List<Highscore>> localScores = new Dictionary<string, List<Highscore>>();
        private Dictionary<string, List<Highscore>> globalScores = new Dictionary<string, List<Highscore>>();

        /// <summary>
        /// Nothing is saved before the files have been read, or the save would drop what they hold.
        /// </summary>
        private bool scoresLoaded = false;
        private bool unsavedChanges = false;
        private bool saveSoon = false;
        private float timeBetweenSaves = 120.0f;
        private float timeSinceSave = 0.0f;
        private bool allowGarbageCreation = true;

        private NetworkSession session;
        private float timeToNextSearch = 0.0f;
        private float timeInSession = 0.0f;
        private int remoteGamerCount = 0;
        private bool sendScores = true;
        private PacketWriter packetWriter = new PacketWriter();
        private PacketReader packetReader = new PacketReader();

        #endregion

        #region Properties

        /// <summary>
        /// What a challenge is measured against; the first value is Original and the last is Challenge.
        /// </summary>
        public enum Competitor
        {
            Original,
            Challenge
        }

        /// <summary>
        /// Display names, indexed by Competitor.
        /// </summary>
        public static string[] CompetitorNames = new string[] { "Original", "Challenge" };

        /// <summary>
        /// Raised whenever a score is added or replaced, or the scores have been loaded.
        /// </summary>
        public event HighscoresChanged HighscoresChanged;

        /// <summary>
        /// The component created last.
        /// </summary>
        public static HighscoreComponent Instance
        {
            get { return HighscoreComponent.instance; }
        }

        /// <summary>
        /// While false (during flight) the component does no loading, saving or network work.
        /// </summary>
        public bool AllowGarbageCreation
        {
            get { return this.allowGarbageCreation; }
            set { this.allowGarbageCreation = value; }
        }

        /// <summary>
        /// Seconds between automatic saves of unsaved changes.
        /// </summary>
        public float TimeBetweenSaves
        {
            get { return this.timeBetweenSaves; }
            set { this.timeBetweenSaves = value; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Scores outside minScore to maxScore are clamped. The new component becomes Instance.
        /// </summary>
        public HighscoreComponent(Game game, NetworkSessionProperties sessionProperties, string[] eventList,
            Dictionary<string, List<int>> medalScores, List<Highscore> defaultScores, long minScore, long maxScore)
            : base(game)
        {
            this.sessionProperties = sessionProperties;
            this.minScore = minScore;
            this.maxScore = maxScore;

            SetEventList(eventList, medalScores, defaultScores);

            HighscoreComponent.instance = this;
        }

        /// <summary>
        /// Replaces the events and medal thresholds and adds the default scores to the global ones; scores
        /// already known are kept.
        /// </summary>
        public void SetEventList(string[] eventList, Dictionary<string, List<int>> medalScores, List<Highscore> defaultScores)
        {
            this.eventList = eventList;
            this.medalScores = medalScores;

            for (int i = 0; defaultScores != null && i < defaultScores.Count; i++)
            {
                Highscore score = defaultScores[i].Clone();
                score.IsLocal = false;
                score.IsGlobal = true;
                AddScore(this.globalScores, score);
            }

            RaiseHighscoresChanged();
        }

        #endregion

        #region Update

        /// <summary>
        /// Loads the scores once the storage device is ready, saves when due and runs the score sharing,
        /// all only while garbage creation is allowed.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            this.timeSinceSave += elapsed;

            if (this.allowGarbageCreation)
            {
                if (!this.scoresLoaded)
                {
                    LoadScores();
                }

                if (this.unsavedChanges && (this.saveSoon || this.timeSinceSave >= this.timeBetweenSaves))
                {
                    SaveScores();
                }

                UpdateNetwork(elapsed);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Asks for the unsaved changes to be saved at the next update that allows it.
        /// </summary>
        public void SaveSoon()
        {
            this.saveSoon = true;
        }

        /// <summary>
        /// Saves what is unsaved at once and leaves the network session.
        /// </summary>
        public void GameExiting()
        {
            if (this.unsavedChanges)
            {
                SaveScores();
            }

            CloseSession();
        }

        private void LoadScores()
        {
            if (!StorageManager.Instance.HasValidStorageDevice)
            {
                return;
            }

            // Read once only, even if the read fails part way.
            this.scoresLoaded = true;
            StorageManager.Instance.LoadScores(AddLoadedScore);

            RaiseHighscoresChanged();
        }

        private void AddLoadedScore(Highscore score)
        {
            score.Score = Clamp(score.Score);
            if (score.IsLocal)
            {
                if (AddScore(this.localScores, score))
                {
                    Publish(score);
                }
            }
            else
            {
                AddScore(this.globalScores, score);
            }
        }

        private void SaveScores()
        {
            if (!this.scoresLoaded)
            {
                return;
            }

            if (StorageManager.Instance.SaveScores(this.globalScores, this.localScores))
            {
                this.unsavedChanges = false;
            }

            // A failed save is tried again after TimeBetweenSaves.
            this.saveSoon = false;
            this.timeSinceSave = 0.0f;
        }

        #endregion

        #region Scores

        /// <summary>
        /// Stores the score as the player's local score for the event if it beats the player's best, publishes
        /// it globally, raises HighscoresChanged and asks for a save.
        /// </summary>
        public void SetNewScore(int playerSlot, long score, string eventName)
        {
            string gamer = GamerManager.Instance.NameFromPlayer(playerSlot);
            if (gamer == null)
            {
                return;
            }

            Highscore newScore = new Highscore();
            newScore.Rank = 0;
            newScore.Gamer = gamer;
            newScore.Score = Clamp(score);
            newScore.EventName = eventName;
            newScore.IsLocal = true;
            newScore.IsGlobal = false;

            if (!AddScore(this.localScores, newScore))
            {
                return;
            }

            Publish(newScore);
            this.unsavedChanges = true;
            this.sendScores = true;
            SaveSoon();
            RaiseHighscoresChanged();
        }

        /// <summary>
        /// The player's best local score for the event, or a score of 0 in the player's name.
        /// </summary>
        public Highscore GetPlayerScore(string eventName, int playerSlot)
        {
            string gamer = GamerManager.Instance.NameFromPlayer(playerSlot);

            List<Highscore> scores;
            if (this.localScores.TryGetValue(eventName, out scores))
            {
                for (int i = 0; i < scores.Count; i++)
                {
                    if (scores[i].Gamer == gamer)
                    {
                        return scores[i];
                    }
                }
            }

            Highscore noScore = new Highscore();
            noScore.Rank = 0;
            noScore.Gamer = gamer;
            noScore.Score = 0;
            noScore.EventName = eventName;
            noScore.IsLocal = true;
            noScore.IsGlobal = false;
            return noScore;
        }

        /// <summary>
        /// -1 for no medal, then 0 (bronze) to 3 (platinum): the last of the event's ascending thresholds
        /// that the score reaches.
        /// </summary>
        public int GetCurrentMedal(string eventName, long score)
        {
            List<int> thresholds;
            if (eventName == null || !this.medalScores.TryGetValue(eventName, out thresholds))
            {
                return -1;
            }

            int medal = -1;
            for (int i = 0; i < thresholds.Count; i++)
            {
                if (score >= thresholds[i])
                {
                    medal = i;
                }
            }

            return medal;
        }

        /// <summary>
        /// The threshold of the next medal above the score, or -1 when none is left.
        /// </summary>
        public long GetScoreForNextMedal(string eventName, long score)
        {
            List<int> thresholds;
            if (eventName == null || !this.medalScores.TryGetValue(eventName, out thresholds))
            {
                return -1;
            }

            int nextMedal = GetCurrentMedal(eventName, score) + 1;
            if (nextMedal >= thresholds.Count)
            {
                return -1;
            }

            return thresholds[nextMedal];
        }

        /// <summary>
        /// The lowest local score above the given one, or null.
        /// </summary>
        public Highscore GetNextLocal(string eventName, long score)
        {
            return FindNext(this.localScores, eventName, score, null, null);
        }

        /// <summary>
        /// The lowest global score above the given one, or null.
        /// </summary>
        public Highscore GetNextGlobal(string eventName, long score)
        {
            return FindNext(this.globalScores, eventName, score, null, null);
        }

        /// <summary>
        /// The lowest score above the given one by a friend of the gamer on the pad, or null.
        /// </summary>
        public Highscore GetNextFriend(string eventName, long score, PlayerIndex? pad)
        {
            FriendCollection friends = GetFriends(pad);
            if (friends == null || friends.Count == 0)
            {
                return null;
            }

            Highscore next = FindNext(this.localScores, eventName, score, friends, null);
            return FindNext(this.globalScores, eventName, score, friends, next);
        }

        /// <summary>
        /// The event's local scores, best first, ranked from 1.
        /// </summary>
        public List<Highscore> GetLocalHighscores(string eventName)
        {
            List<Highscore> table = new List<Highscore>();
            AddToTable(table, this.localScores, eventName, null, null);
            return RankTable(table);
        }

        /// <summary>
        /// The event's global scores, best first, ranked from 1.
        /// </summary>
        public List<Highscore> GetGlobalHighscores(string eventName)
        {
            List<Highscore> table = new List<Highscore>();
            AddToTable(table, this.globalScores, eventName, null, null);
            return RankTable(table);
        }

        /// <summary>
        /// The event's scores by friends of the gamer on the pad (and by that player too, if includeSelf),
        /// best first, ranked from 1.
        /// </summary>
        public List<Highscore> GetFriendsHighscores(string eventName, PlayerIndex? pad, bool includeSelf)
        {
            FriendCollection friends = GetFriends(pad);
            string self = null;
            if (includeSelf)
            {
                self = GamerManager.Instance.NameFromPlayer(pad.GetValueOrDefault(PlayerIndex.One));
            }

            List<Highscore> table = new List<Highscore>();
            if (friends != null || self != null)
            {
                AddToTable(table, this.localScores, eventName, friends, self);
                AddToTable(table, this.globalScores, eventName, friends, self);
            }

            return RankTable(table);
        }

        private long Clamp(long score)
        {
            return Math.Max(this.minScore, Math.Min(this.maxScore, score));
        }

        /// <summary>
        /// Keeps one score per gamer and event, the best; returns whether the score was taken.
        /// </summary>
        private static bool AddScore(Dictionary<string, List<Highscore>> table, Highscore score)
        {
            List<Highscore> scores;
            if (!table.TryGetValue(score.EventName, out scores))
            {
                scores = new List<Highscore>();
                table.Add(score.EventName, scores);
            }

            for (int i = 0; i < scores.Count; i++)
            {
                if (scores[i].Gamer == score.Gamer)
                {
                    if (score.Score <= scores[i].Score)
                    {
                        return false;
                    }

                    scores[i] = score;
                    return true;
                }
            }

            scores.Add(score);
            return true;
        }

        /// <summary>
        /// A local score also counts as a global one, so that it is saved with and sent to the others.
        /// </summary>
        private void Publish(Highscore localScore)
        {
            Highscore globalScore = localScore.Clone();
            globalScore.IsLocal = false;
            globalScore.IsGlobal = true;
            AddScore(this.globalScores, globalScore);
        }

        /// <summary>
        /// Scans without allocating, so it is safe during flight. Only friends' scores count when friends is
        /// given; best is the candidate found so far.
        /// </summary>
        private static Highscore FindNext(Dictionary<string, List<Highscore>> table, string eventName, long score,
            FriendCollection friends, Highscore best)
        {
            List<Highscore> scores;
            if (eventName == null || !table.TryGetValue(eventName, out scores))
            {
                return best;
            }

            for (int i = 0; i < scores.Count; i++)
            {
                if (scores[i].Score > score && (best == null || scores[i].Score < best.Score) &&
                    (friends == null || IsFriend(friends, scores[i].Gamer)))
                {
                    best = scores[i];
                }
            }

            return best;
        }

        /// <summary>
        /// Adds copies of the event's scores, one per gamer (the best), by friends or self when either is
        /// given, otherwise all of them.
        /// </summary>
        private static void AddToTable(List<Highscore> table, Dictionary<string, List<Highscore>> source, string eventName,
            FriendCollection friends, string self)
        {
            List<Highscore> scores;
            if (eventName == null || !source.TryGetValue(eventName, out scores))
            {
                return;
            }

            bool filtered = friends != null || self != null;
            for (int i = 0; i < scores.Count; i++)
            {
                Highscore score = scores[i];
                if (filtered && score.Gamer != self && (friends == null || !IsFriend(friends, score.Gamer)))
                {
                    continue;
                }

                int j = 0;
                while (j < table.Count && table[j].Gamer != score.Gamer)
                {
                    j++;
                }

                if (j == table.Count)
                {
                    table.Add(score.Clone());
                }
                else if (score.Score > table[j].Score)
                {
                    table[j] = score.Clone();
                }
            }
        }

        private static List<Highscore> RankTable(List<Highscore> table)
        {
            table.Sort();
            for (int i = 0; i < table.Count; i++)
            {
                table[i].Rank = i + 1;
            }

            return table;
        }

        /// <summary>
        /// The friends of the gamer signed in to LIVE on the pad (pad one when none is given), or null.
        /// </summary>
        private static FriendCollection GetFriends(PlayerIndex? pad)
        {
            PlayerIndex player = pad.GetValueOrDefault(PlayerIndex.One);
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[i];
                if (gamer.PlayerIndex == player && gamer.IsSignedInToLive)
                {
                    return gamer.GetFriends();
                }
            }

            return null;
        }

        private static bool IsFriend(FriendCollection friends, string gamertag)
        {
            for (int i = 0; i < friends.Count; i++)
            {
                if (friends[i].Gamertag == gamertag)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsKnownEvent(string eventName)
        {
            return Array.IndexOf(this.eventList, eventName) >= 0;
        }

        private void RaiseHighscoresChanged()
        {
            if (this.HighscoresChanged != null)
            {
                this.HighscoresChanged(this);
            }
        }

        #endregion

        #region Network

        /// <summary>
        /// Without a session, looks for one with the same properties (hosting one when none is found) every
        /// TimeBetweenSearches; in a session, sends the global scores to new arrivals and takes in theirs.
        /// </summary>
        private void UpdateNetwork(float elapsed)
        {
            if (this.session == null)
            {
                this.timeToNextSearch -= elapsed;
                if (this.timeToNextSearch <= 0.0f && Gamer.SignedInGamers.Count > 0)
                {
                    this.timeToNextSearch = TimeBetweenSearches;
                    OpenSession();
                }

                return;
            }

            this.timeInSession += elapsed;
            if (this.timeInSession > SessionLifetime || Gamer.SignedInGamers.Count == 0)
            {
                CloseSession();
                return;
            }

            try
            {
                this.session.Update();
                LocalNetworkGamer gamer = this.session.LocalGamers[0];

                if (this.session.RemoteGamers.Count != this.remoteGamerCount)
                {
                    this.remoteGamerCount = this.session.RemoteGamers.Count;
                    this.sendScores = true;
                }

                if (this.sendScores && this.remoteGamerCount > 0)
                {
                    SendScores(gamer);
                }

                ReceiveScores(gamer);
            }
            catch (Exception)
            {
                CloseSession();
            }
        }

        private void OpenSession()
        {
            NetworkSessionType type = NetworkSessionType.SystemLink;
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                if (Gamer.SignedInGamers[i].IsSignedInToLive)
                {
                    type = NetworkSessionType.PlayerMatch;
                }
            }

            try
            {
                AvailableNetworkSessionCollection found = NetworkSession.Find(type, 1, this.sessionProperties);
                if (found.Count > 0)
                {
                    this.session = NetworkSession.Join(found[0]);
                }
                else
                {
                    this.session = NetworkSession.Create(type, 1, MaxSessionGamers, 0, this.sessionProperties);
                }
            }
            catch (Exception)
            {
                this.session = null;
            }

            this.timeInSession = 0.0f;
            this.remoteGamerCount = 0;
        }

        private void CloseSession()
        {
            if (this.session != null)
            {
                this.session.Dispose();
                this.session = null;
            }
        }

        /// <summary>
        /// One packet per event; Highscore.Write skips anything not global.
        /// </summary>
        private void SendScores(LocalNetworkGamer gamer)
        {
            foreach (KeyValuePair<string, List<Highscore>> entry in this.globalScores)
            {
                for (int i = 0; i < entry.Value.Count; i++)
                {
                    entry.Value[i].Write(this.packetWriter);
                }

                gamer.SendData(this.packetWriter, SendDataOptions.ReliableInOrder);
            }

            this.sendScores = false;
        }

        private void ReceiveScores(LocalNetworkGamer gamer)
        {
            bool changed = false;
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(this.packetReader, out sender);
                while (this.packetReader.Position < this.packetReader.Length)
                {
                    Highscore score = new Highscore();
                    if (!score.Read(this.packetReader))
                    {
                        break;
                    }

                    score.Score = Clamp(score.Score);
                    if (IsKnownEvent(score.EventName) && AddScore(this.globalScores, score))
                    {
                        changed = true;
                        this.unsavedChanges = true;
                    }
                }
            }

            if (changed)
            {
                RaiseHighscoresChanged();
            }
        }

        #endregion
    }
}
