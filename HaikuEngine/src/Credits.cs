/*
 * Describes a credits screen as plain public fields that XmlSerializer fills from an XML file.
 * Styling and scroll timing sit on the root object, and the credited names are grouped into a list
 * of sections. LoadCredits reads the whole file in one Deserialize call and returns the filled
 * object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.IO;

namespace Haiku.Engine
{
    [Serializable]
    public class Credits
    {
        public string Title;
        public string TitleFont;
        public string TitleLogoFileName;
        public Color TitleColour;

        public float TitleSpacing;
        public float TitleLogoSpacing;

        public string ConnectingText;
        public string ConnectingTextFont;
        public Color ConnectingTextColour;
        public float ConnectingTextSpacing;

        public string SectionTitleFont;
        public Color SectionTitleColour;
        public float SectionTitleSpacing;
        public float SectionSpacing;

        public string CreditFont;
        public Color CreditColour;
        public float CreditSpacing;

        public float StartOffset;
        public float StartDelay;
        public float StartFadeInTime;
        public float ScrollRate;

        public List<CreditSection> CreditSections;

        /// <summary>
        /// Built once, when the class is first used, and shared by every LoadCredits call.
        /// </summary>
        private static XmlSerializer creditsSerializer = new XmlSerializer(typeof(Credits));

        public static Credits LoadCredits(string fileName)
        {
            Credits credits = null;
            // A missing file or malformed XML throws out of this method, and the using block still
            // closes the reader.
            using (var stream = new StreamReader(fileName))
            {
                credits = (Credits)creditsSerializer.Deserialize(stream);
            }
           
            return credits;
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor so it can create the object
        /// before setting its fields.
        /// </summary>
        public Credits()
        {
        }
    }

    [Serializable]
    public class CreditSection
    {
        /// <summary>
        /// Each section is serialized as its own element inside the CreditSections list of the root
        /// object.
        /// </summary>
        public string SectionTitle;
        public string SectionLogoFileName;
        public List<string> Names;

        public CreditSection()
        {
        }
    }
}
