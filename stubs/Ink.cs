// Stand-in for the C# ink runtime (Ink.Runtime): hands each call on to the npm package inkjs 2.4.0
// (its dist/ink.js, embedded at build time) run in the Jint JavaScript interpreter.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jint;
using Jint.Native;

namespace Ink.Runtime
{
    public class Story
    {
        static readonly Engine js = Load();
        readonly JsValue story;

        static Engine Load()
        {
            Engine engine = new Engine();
            using (StreamReader reader = new StreamReader(typeof(Story).Assembly.GetManifestResourceStream("ink.js")))
                engine.Execute(reader.ReadToEnd());
            return engine;
        }

        public Story(string json) => story = js.Construct(js.Evaluate("inkjs.Story"), json.TrimStart('\uFEFF'));

        public bool canContinue => story.Get("canContinue").AsBoolean();
        public List<string> currentTags => story.Get("currentTags").AsArray().Select(t => t.AsString()).ToList();
        public List<Choice> currentChoices => story.Get("currentChoices").AsArray()
            .Select(c => new Choice { text = c.Get("text").AsString(), index = (int)c.Get("index").AsNumber() }).ToList();
        public VariablesState variablesState => new VariablesState(story.Get("variablesState"));

        public string ContinueMaximally() => Call("ContinueMaximally").AsString();
        public void ChooseChoiceIndex(int choiceIdx) => Call("ChooseChoiceIndex", choiceIdx);

        JsValue Call(string method, params JsValue[] args) => js.Invoke(story.Get(method), story, args);
    }

    public class Choice
    {
        public string text;
        public int index;
    }

    public class VariablesState
    {
        readonly JsValue state;
        internal VariablesState(JsValue state) => this.state = state;

        // null for a missing variable; ink's true and false come back as bool.
        public object this[string variableName] => state.Get(variableName).ToObject();
    }
}
