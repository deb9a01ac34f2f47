/*
 * One gamer's score in one named event, with its rank and whether it is local or heard over the
 * network. It converts to a semicolon-separated text line and back, and to packet fields and back.
 * Only global scores are written to packets, and any score read from one is marked global.
 * CompareTo puts higher scores first.
 */
namespace Haiku.Engine
{
    using System;
    using Microsoft.Xna.Framework.Net;

    [Serializable]
    public class Highscore : IComparable<Highscore>
    {
        public int Rank;
        public string Gamer;
        public Int64 Score;

        /// <summary>
        /// The name of the event that created the highscore
        /// </summary>
        public string EventName;

        public bool IsLocal;
        public bool IsGlobal;

        public String Encode()
        {
            // Gamer, score and event, separated by semicolons and ended by a newline; a score of
            // 1200 sits between the first two semicolons.
            return Gamer + ";" + Score + ";" + EventName + Environment.NewLine;
        }

        public bool Decode(String str)
        {
            try
            {
                if (str == null)
                {
                    return false;
                }

                string[] s = str.Split(';');

                // Exactly three fields are needed, so a name or event containing ';' is refused.
                // An unparsable score throws inside the try, and the method returns false with
                // Gamer already replaced.
                if (s.Length != 3)
                {
                    return false;
                }

                Gamer = s[0];
                Score = long.Parse(s[1]);
                EventName = s[2];

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public bool Write(PacketWriter wr)
        {
            // A non-global score writes nothing, so packets carry only global scores.
            if (!this.IsGlobal)
            {
                return false;
            }

            try
            {
                // The field order must match Read: string, Int64, string.
                wr.Write(this.Gamer);
                wr.Write(this.Score);
                wr.Write(this.EventName);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public bool Read(PacketReader rd)
        {
            try
            {
                Gamer = rd.ReadString();
                Score = rd.ReadInt64();
                EventName = rd.ReadString();
                IsLocal = false;
                IsGlobal = true;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public Highscore Clone()
        {
            var clone = new Highscore();

            clone.Rank = Rank;
            clone.Gamer = Gamer;
            clone.Score = Score;
            clone.EventName = EventName;
            clone.IsLocal = IsLocal;
            clone.IsGlobal = IsGlobal;

            return clone;
        }

        public int CompareTo(Highscore other)
        {
            if (other == null)
            {
                // Null sorts after any score.
                return -1;
            }

            if (other.Score > Score)
            {
                return 1;
            }

            if (other.Score < Score)
            {
                return -1;
            }

            // Equal scores fall back to gamer names in reverse order, because the comparison is
            // made from the other side.
            return other.Gamer.CompareTo(Gamer);
        }
    }
}
