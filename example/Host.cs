using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part, which Unity would do: the build list, the frame loop and the console.
/// </summary>
public static class Host
{
    static Dictionary<Component, string> shown = new Dictionary<Component, string>();

    public static void Main()
    {
        Boot();
        while (!Engine.quit)
        {
            List<(string label, Button button)> buttons = Buttons();
            for (int i = 0; i < buttons.Count; i++) Console.WriteLine($"[{i + 1}] {buttons[i].label}");
            string line = Console.ReadLine();
            if (line == null) return;
            if (line.Trim() == "esc") Engine.PressKey(KeyCode.Escape);
            else if (int.TryParse(line, out int n) && n >= 1 && n <= buttons.Count) buttons[n - 1].button.onClick.Invoke();
            Run();
        }
        Console.WriteLine("quit");
    }

    public static void Boot()
    {
        Engine.buildList.Clear();
        Engine.buildList.Add(("Menu", Scenes.Menu));
        Engine.buildList.Add(("MainScreen", Scenes.MainScreen));
        shown.Clear();
        Engine.LoadScene(0);
        Run();
    }

    /// <summary>
    /// Runs frames until no coroutine or scene load is pending, printing each text and sprite as it
    /// becomes visible.
    /// </summary>
    public static void Run()
    {
        do
        {
            Engine.Tick();
            Print();
        } while (Engine.Busy && !Engine.quit);
    }

    static void Print()
    {
        Dictionary<Component, string> visible = new Dictionary<Component, string>();
        foreach (GameObject g in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.activeInHierarchy))
        {
            TextMeshProUGUI text = g.GetComponent<TextMeshProUGUI>();
            Image image = g.GetComponent<Image>();
            if (text != null && text.color.a > 0 && text.text != "") visible[text] = text.text.Replace('\n', ' ');
            if (image != null && image.color.a > 0 && image.sprite != null) visible[image] = $"[sprite {image.sprite.name}]";
        }
        foreach (var (component, value) in visible)
            if (!shown.TryGetValue(component, out string old) || old != value) Console.WriteLine(value);
        shown = visible;
    }

    /// <summary>
    /// The active, enabled buttons; a label is the button's text, else its object's name.
    /// </summary>
    public static List<(string label, Button button)> Buttons() =>
        Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Button>())
            .Where(b => b != null && b.enabled)
            .Select(b => (b.gameObject.GetComponentInChildren<TextMeshProUGUI>()?.text ?? b.name, b)).ToList();

    public static void Click(string label)
    {
        Buttons().First(b => b.label == label).button.onClick.Invoke();
        Run();
    }
}
