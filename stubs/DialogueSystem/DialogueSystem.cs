// Stand-in for the Pixel Crushers Dialogue System (namespace PixelCrushers.DialogueSystem): a small working replacement
// for this project's tests, not the Dialogue System plug-in. Conversations are lines of (speaker, text) the host registers.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class CharacterInfo { public string nameInDatabase; }
    public class Subtitle { public CharacterInfo speakerInfo; }
    public class ConversationState { public Subtitle subtitle; }

    public class DialogueSystemController : MonoBehaviour
    {
        public event Action<Transform> conversationStarted, conversationEnded;
        // Host: the typewriter the stand-in's dialogue UI shows each line with (none: lines are not shown).
        public TextMeshProTypewriterEffect subtitleTypewriter;
        public ConversationState CurrentConversationState { get; private set; }
        string title;
        List<(string speaker, string text)> lines;
        int line;
        Transform actor, conversant;

        internal void Begin(string title, List<(string, string)> lines, Transform actor, Transform conversant)
        {
            this.title = title; this.lines = lines; this.actor = actor; this.conversant = conversant; line = 0;
            CurrentConversationState = new ConversationState();
            conversationStarted?.Invoke(actor);
            Notify("OnConversationStart");
            ShowLine();
        }

        internal void Continue()
        {
            if (CurrentConversationState == null) return;
            if (++line < lines.Count) ShowLine(); else End();
        }

        internal void End()
        {
            if (CurrentConversationState == null) return;
            CurrentConversationState = null;
            if (subtitleTypewriter != null) subtitleTypewriter.Stop();
            conversationEnded?.Invoke(actor);
            Notify("OnConversationEnd");
        }

        void ShowLine()
        {
            var (speaker, text) = lines[line];
            CurrentConversationState = new ConversationState { subtitle = new Subtitle { speakerInfo = new CharacterInfo { nameInDatabase = speaker } } };
            DialogueManager.displayed.Add((title, line));
            if (subtitleTypewriter != null) subtitleTypewriter.PlayText(text);
        }

        // As the plug-in does: the manager hears of the actor, each participant of the other one.
        void Notify(string message)
        {
            var sent = new HashSet<GameObject>();
            foreach (var (to, arg) in new[] { (transform, actor), (actor, conversant), (conversant, actor) })
                if (to != null && to.gameObject.activeInHierarchy && sent.Add(to.gameObject)) to.gameObject.SendMessage(message, arg);
        }
    }

    public static class DialogueManager
    {
        static readonly Dictionary<string, List<(string, string)>> conversations = new Dictionary<string, List<(string, string)>>();
        internal static readonly HashSet<(string, int)> displayed = new HashSet<(string, int)>();
        static DialogueSystemController found;

        static DialogueManager() { EngineLoop.Resetting += () => { conversations.Clear(); displayed.Clear(); }; }

        public static DialogueSystemController instance => found != null ? found : (found = UnityEngine.Object.FindObjectOfType<DialogueSystemController>());
        public static bool isConversationActive => instance != null && instance.CurrentConversationState != null;

        // Host: registers a conversation of (speaker name, text) lines under its title.
        public static void AddConversation(string title, params (string speaker, string text)[] lines) => conversations[title] = new List<(string, string)>(lines);
        // Host: whether that line (0-based) was shown since the last ResetDatabase.
        public static bool WasDisplayed(string title, int line) => displayed.Contains((title, line));

        public static void StartConversation(string title, Transform actor = null, Transform conversant = null)
        {
            if (instance == null) { Debug.LogWarning("Dialogue System: no Dialogue Manager to start '" + title + "'"); return; }
            if (!conversations.TryGetValue(title, out var lines) || lines.Count == 0) { Debug.LogWarning("Dialogue System: conversation '" + title + "' not found"); return; }
            if (isConversationActive) { Debug.LogWarning("Dialogue System: another conversation is already active"); return; }
            instance.Begin(title, lines, actor, conversant);
        }

        public static void StopConversation() { if (instance != null) instance.End(); }

        /// <summary>
        /// This only forgets which lines were shown. The plug-in's ResetDatabase resets the
        /// dialogue database's runtime values to their starting state.
        /// </summary>
        public static void ResetDatabase() => displayed.Clear();
    }

    public class TextMeshProTypewriterEffect : MonoBehaviour
    {
        public float charactersPerSecond = 50;
        public bool isPlaying { get; private set; }
        string full = "";
        float shown;
        TMP_Text tmp;

        TMP_Text Text => tmp != null ? tmp : (tmp = GetComponent<TMP_Text>());

        public void PlayText(string text, float from = 0)
        {
            full = text ?? "";
            shown = Mathf.Max(0, from);
            isPlaying = true;
            if (Text != null) Text.text = full;
            Show();
        }

        public void Stop()
        {
            if (!isPlaying) return;
            shown = full.Length;
            Show();
        }

        // Dialogue time runs in real time, as the plug-in's default, so typing goes on while the game is paused.
        void Update()
        {
            if (!isPlaying) return;
            shown += charactersPerSecond * Time.unscaledDeltaTime;
            Show();
        }

        void Show()
        {
            bool done = charactersPerSecond <= 0 || shown >= full.Length;
            if (done) isPlaying = false;
            if (Text != null) Text.maxVisibleCharacters = done ? 99999 : (int)shown;
        }
    }

    public class StandardUIContinueButtonFastForward : MonoBehaviour
    {
        public TextMeshProTypewriterEffect typewriterEffect;

        public void OnFastForward()
        {
            if (typewriterEffect != null && typewriterEffect.isPlaying) typewriterEffect.Stop();
            else if (DialogueManager.instance != null) DialogueManager.instance.Continue();
        }
    }
}
