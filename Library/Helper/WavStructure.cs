using System.Collections.Generic;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Helper
{
    public partial class WavAnalyzer
    {
        /// <summary>
        /// The parts of one measurement file as WavAnalyzer.Analyze found them. A part that is missing in the file is null.
        /// </summary>
        public class WavStructure
        {
            /// <summary>
            /// There are two kinds of recording: A200 (one transmitter, data in the .snd file) and C200 (two transmitters,
            /// data in the WAV chunks). The callers name the C200 kind in several ways; all of them are the same value.
            /// </summary>
            public enum TYPE_OF_WAV
            {
                UNKNOWN = 0,
                A200 = 1,
                C200 = 2,
                DEFAULT = C200,
                AIRTECH = C200,
                EA05 = C200,
                TYPE_200 = C200,
                A201 = C200
            }

            public TYPE_OF_WAV TypeOfWav { get; internal set; }
            public WavStructure_Header WavStructure_Header { get; internal set; }
            public WavStructure_A200_Type WavStructure_A200 { get; internal set; }
            public WavStructure_C200_PCI0_Chunk_Type WavStructure_C200_PCI0_Chunk { get; internal set; }
            public WavStructure_C200_SPC_Chunk WavStructure_C200_SPC0_Chunk { get; internal set; }
            public WavStructure_C200_SPC_Chunk WavStructure_C200_SPC1_Chunk { get; internal set; }
            public WavStructure_C200_SPC_Chunk WavStructure_C200_SPC2_Chunk { get; internal set; }
            public WavStructure_C200_SPC_Chunk WavStructure_C200_SPC3_Chunk { get; internal set; }
            public WavStructure_C200_ItemChunk WavStructure_C200_ItemChunk1 { get; internal set; }
            public WavStructure_C200_ItemChunk WavStructure_C200_ItemChunk2 { get; internal set; }
            public WavStructure_C200_ItemChunk WavStructure_C200_ItemChunk3 { get; internal set; }
            public WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4 WavStructure_C200_ItemChunk4 { get; internal set; }
            public WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4 WavStructure_C200_ItemChunk5 { get; internal set; }
            public WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4 WavStructure_C200_ItemChunk6 { get; internal set; }
            public WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4 WavStructure_C200_ItemChunk7 { get; internal set; }
            public WavStructure_C200_ItemChunk.WavStructure_C200_ItemChunk4 WavStructure_C200_ItemChunk8 { get; internal set; }
            public WavStructure_C200_ItemChunk WavStructure_C200_ItemChunk9 { get; internal set; }
            public WavStructure_C200_ItemChunk WavStructure_C200_ItemChunk10 { get; internal set; }
            public WavStructure_C200_ItemChunk WavStructure_C200_ItemChunk11 { get; internal set; }
            public WavStructure_C200_ItemChunk WavStructure_C200_ItemChunk12 { get; internal set; }
            public WavStructure_C200_ItemChunk WavStructure_C200_ItemChunk13 { get; internal set; }
        }

        /// <summary>The 'fmt ' and 'data' chunks of the RIFF file.</summary>
        public class WavStructure_Header
        {
            public int AudioFormat { get; internal set; }
            public long DataLength { get; internal set; }
        }

        /// <summary>The A200 parts, all read from the .snd file next to the WAV.</summary>
        public class WavStructure_A200_Type
        {
            public A200Data Data { get; internal set; }
            public A200FFT FFT { get; internal set; }
            public A200Position Position { get; internal set; }
        }

        public class A200Data
        {
            public string DurationAsString { get; internal set; }
            public string FilterLimitsAsString { get; internal set; }
            public string VolumeAsString { get; internal set; }
            public int FilterRange { get; internal set; }
            public int FilterLowCut { get; internal set; }
            public int FilterHighCut { get; internal set; }
            public int GroundTyp { get; internal set; }
            public int LeakIndication { get; internal set; }
            public int Method { get; internal set; }
            public int NoiseLevel { get; internal set; }
            public int PipeMaterial { get; internal set; }
            public int Sensor { get; internal set; }
            public int Type { get; internal set; }
        }

        public class A200FFT
        {
            public List<ushort> ListOfFFTs { get; internal set; }
        }

        public class A200Position
        {
            public decimal Latitude { get; internal set; }
            public decimal Longitude { get; internal set; }
        }

        /// <summary>The C200 'PCI0' chunk (see WavAnalyzer for its layout).</summary>
        public class WavStructure_C200_PCI0_Chunk_Type
        {
            public int Properties { get; internal set; }
        }

        /// <summary>The C200 'SPC0'..'SPC3' chunks: SPC0/SPC1 hold the 512 max/min values of the graph.</summary>
        public class WavStructure_C200_SPC_Chunk
        {
            public byte[] Raw { get; internal set; }
        }

        /// <summary>The C200 item chunks 'IT01'..'IT13'; items 4..8 are the pipe sections 1..5.</summary>
        public class WavStructure_C200_ItemChunk
        {
            public string Id { get; internal set; }
            public byte[] Raw { get; internal set; }

            public class WavStructure_C200_ItemChunk4 : WavStructure_C200_ItemChunk
            {
                public int sectionUsed;
                public float fLaenge;
                public int iMaterial;
                public float fDurchmesser;
                public float fSchallV;
            }
        }
    }
}
