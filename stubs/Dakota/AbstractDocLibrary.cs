// Stand-in for the Dakota citation engine: the cite objects it hands to the panes. Values are filled by
// the stand-in's rebuild (see CiteEngine.cs); it does not rebuild the real engine.
using System.Collections.Generic;
using Dakota.ClientFunctionality;

namespace Dakota.AbstractDocLibrary
{
    /// <summary>One cite bookmark of the document, as the last rebuild saw it.</summary>
    public class DocToolsCite
    {
        public string name { get; set; }
        public string fullText { get; set; }
        public string shortText { get; set; }
        public string markup { get; set; }
        public List<string> suggestions { get; set; }
        public bool isCorrect { get; set; }
        public bool isCorrectable { get; set; }
        public bool isNotUnderstandable { get; set; }
        public bool isUnknown { get; set; }
        public bool isAmbiguous { get; set; }
        public bool isIgnored { get; set; }
        public bool isConfirmed { get; set; }
        public bool isManaged { get; set; }
        public DocToolsCite refers_to { get; set; }
        public int readOrderIndex { get; set; }
        public string page { get; set; }
        /// <summary>Always 0 / null: the citator service is not rebuilt.</summary>
        public int CiteShepSignal { get; set; }
        public string CiteShepSignalLink { get; set; }

        /// <summary>What the patterns read from fullText; null when ignored or unrecognised.</summary>
        internal ParsedCite Parsed { get; set; }
        internal int Start { get; set; }
        internal int End { get; set; }
    }

    /// <summary>The result of checking a user-typed cite text.</summary>
    public class Opinion_T
    {
        public string markup { get; set; }
        public string short_text { get; set; }
    }
}
