// Stand-in for System.Speech.Recognition, whose served package runs on Windows only; it holds
// just the members the game calls. The recognizer's culture comes from the environment variable
// SPEECH_RECOGNIZER_CULTURE (en-US when unset; "none" means no recognizer is installed, and the
// engine's constructor throws). Its default audio device is standard input: each line is one
// utterance, and a line that matches a phrase of a loaded grammar (trimmed, in any case) raises
// SpeechRecognized with that phrase, on the thread that listens.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace System.Speech.Recognition
{
    public enum RecognizeMode
    {
        Multiple,
    }

    public class RecognizerInfo
    {
        internal RecognizerInfo(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; private set; }
    }

    public class Choices
    {
        internal readonly string[] Phrases;

        public Choices(params string[] phrases)
        {
            Phrases = phrases;
        }
    }

    public class GrammarBuilder
    {
        internal readonly List<string> Phrases = new List<string>();

        public CultureInfo Culture { get; set; }

        public void Append(Choices alternateChoices)
        {
            Phrases.AddRange(alternateChoices.Phrases);
        }
    }

    public class Grammar
    {
        internal readonly string[] Phrases;

        public Grammar(GrammarBuilder builder)
        {
            Phrases = builder.Phrases.ToArray();
        }
    }

    public class RecognitionResult
    {
        internal RecognitionResult(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class SpeechRecognizedEventArgs : EventArgs
    {
        internal SpeechRecognizedEventArgs(RecognitionResult result)
        {
            Result = result;
        }

        public RecognitionResult Result { get; private set; }
    }

    public class SpeechRecognitionEngine : IDisposable
    {
        // One reader of standard input for the process; it hands each line to the engines that
        // are listening at that moment.
        private static readonly object s_Lock = new object();
        private static readonly List<SpeechRecognitionEngine> s_Listening = new List<SpeechRecognitionEngine>();
        private static Thread s_Reader;

        private readonly List<Grammar> m_Grammars = new List<Grammar>();

        public SpeechRecognitionEngine()
        {
            var culture = Environment.GetEnvironmentVariable("SPEECH_RECOGNIZER_CULTURE");
            if (culture == "none") throw new PlatformNotSupportedException("No recognizer is installed.");
            RecognizerInfo = new RecognizerInfo(CultureInfo.GetCultureInfo(string.IsNullOrEmpty(culture) ? "en-US" : culture));
        }

        public RecognizerInfo RecognizerInfo { get; private set; }

        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognized;

        public void SetInputToDefaultAudioDevice()
        {
            lock (s_Lock)
            {
                if (s_Reader != null) return;
                s_Reader = new Thread(ReadStandardInput) { IsBackground = true, Name = "Speech recognizer" };
                s_Reader.Start();
            }
        }

        public void UnloadAllGrammars()
        {
            m_Grammars.Clear();
        }

        public void LoadGrammar(Grammar grammar)
        {
            m_Grammars.Add(grammar);
        }

        public void RecognizeAsync(RecognizeMode mode)
        {
            lock (s_Lock) s_Listening.Add(this);
        }

        public void Dispose()
        {
            lock (s_Lock) s_Listening.Remove(this);
        }

        private void Hear(string utterance)
        {
            var phrase = m_Grammars.SelectMany(g => g.Phrases)
                .FirstOrDefault(p => string.Equals(p, utterance, StringComparison.OrdinalIgnoreCase));
            if (phrase != null && SpeechRecognized != null)
            {
                SpeechRecognized(this, new SpeechRecognizedEventArgs(new RecognitionResult(phrase)));
            }
        }

        private static void ReadStandardInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                SpeechRecognitionEngine[] listening;
                lock (s_Lock) listening = s_Listening.ToArray();
                foreach (var engine in listening)
                {
                    engine.Hear(line.Trim());
                }
            }
        }
    }
}
