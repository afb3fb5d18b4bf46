/*
 * Builds the two scenes that Host puts in the build list, Menu at index 0 and MainScreen at index
 * 1. Each builder creates objects, adds the game's components and fills their fields and button
 * listeners directly. Obj, Text, Img and Btn create each object as a scene root and then parent it
 * where asked. Engine.Prefab takes a template out of the scene roots, so Start, Update and Find
 * skip it and the scripts can only clone it. An object created inactive stays out of Host's
 * printing and button list until a script activates it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The two scenes, built in code with the objects, prefabs and wiring that the scripts use.
/// </summary>
public static class Scenes
{
    public static void Menu()
    {
        Obj("JsonHelper").AddComponent<JsonHelper>();
        // The fade image starts inactive with alpha 0, and this one object is handed to both
        // MainScreenController and MainScreen.
        GameObject fade = Img("Fade", null, active: false).gameObject;
        fade.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        MainScreenController controller = Obj("MainScreenController").AddComponent<MainScreenController>();
        controller.Fade = fade;
        controller.blinkText = Btn("Touch to continue", null, controller, "TouchToContinue");
        GameObject submenu = controller.submenu = Obj("Submenu");
        Btn("New Game", submenu, controller, "NewGame");
        controller.btnContinue = Btn("Continue", submenu, controller, "LoadGame");
        // Inactive at first, so Host.Buttons leaves Continue out until a script activates it.
        controller.btnContinue.SetActive(false);
        Btn("Exit", submenu, controller, "Exit");
        GameObject main = Obj("MainScreen");
        MainScreen mainScreen = main.AddComponent<MainScreen>();
        mainScreen.Warnings = Obj("Warnings", null, false);
        mainScreen.Fade = fade;
        mainScreen.Menu = submenu;
        main.AddComponent<QuitGameOnKeypress>();
    }

    public static void MainScreen()
    {
        GameObject gameController = Obj("GameController");
        StoryTestInk ink = gameController.AddComponent<StoryTestInk>();
        // Disabled, so Engine skips its Start and Update until something enables it.
        ink.enabled = false;
        DayController day = gameController.AddComponent<DayController>();
        gameController.AddComponent<JsonHelper>();
        ScrollManager scroll = gameController.AddComponent<ScrollManager>();
        FadeController fade = gameController.AddComponent<FadeController>();
        gameController.AddComponent<GameController>();
        // Within one frame, Start runs on these components in the order they were added, because
        // Engine walks each object's components in list order.
        gameController.AddComponent<QuitGameOnKeypress>();

        fade.Fade = Img("Fade", null, active: false).gameObject;
        fade.dayImage = Img("Day", null).gameObject;
        // One text object serves as both FadeController.textDay and DayController.textDay.
        fade.textDay = day.textDay = Text("Day Text", fade.dayImage);
        // Loads the "End" sprite but stays inactive; once it is shown, Host prints it as "[sprite
        // End]".
        fade.finalImage = Img("Final", null, "End", false).gameObject;
        GameObject title = Obj("Title");
        string[] links = { "Facebook", "Instagram", "Twitter", "Website" };
        // Each link passes its position counted from 1 to NavigateTo: Facebook gives 1 and Website
        // gives 4.
        for (int i = 0; i < links.Length; i++) Btn(links[i], title, fade, "NavigateTo", i + 1);
        // The slash is part of the object's name, and GameObject.Find matches such a name whole.
        GameObject contacts = Obj("ScrollView/Contacts");
        day.ContactContainer = Obj("Content", contacts);
        GameObject conversation = Obj("ScrollView/Conversation", null, false);
        scroll.actualScroll = conversation.AddComponent<ScrollRect>();
        scroll.actualScroll.verticalScrollbar = Obj("Scrollbar", conversation).AddComponent<Scrollbar>();
        scroll.actualScroll.verticalScrollbar.value = 1;
        scroll.IteracionesParaScroll = 10;
        ink.conversationContainer = Obj("Content", conversation);
        // The header's own Image comes before the Avatar's, so the Avatar is the second Image in
        // GetComponentsInChildren.
        GameObject header = Img("Contact", null, active: false).gameObject;
        Text("Name", header);
        Img("Avatar", header);
        GameObject box = Obj("Conversation Box", null, false);
        ink.optionMenu = Obj("Option Menu", box, false);
        Obj("Container", ink.optionMenu);
        ink.back = Btn("Back", box, ink, "CleanConversation");
        ink.back.SetActive(false);
        var onClick = ink.back.GetComponent<Button>().onClick;
        // These run in this order after CleanConversation, which Btn added first: the chat panels
        // close, the contact list and title come back, and then the three DayController methods
        // run. Each SetActive argument is stored here and passed through reflection on every
        // click.
        onClick.AddPersistentListener(conversation, "SetActive", false);
        onClick.AddPersistentListener(contacts, "SetActive", true);
        onClick.AddPersistentListener(title, "SetActive", true);
        onClick.AddPersistentListener(header, "SetActive", false);
        onClick.AddPersistentListener(box, "SetActive", false);
        onClick.AddPersistentListener(day, "CheckAllDayConversations");
        onClick.AddPersistentListener(day, "CleanContacts");
        onClick.AddPersistentListener(day, "DrawContacs");
        ink.imagePreviewer = Img("Previewer", null, active: false).gameObject;
        Previewer previewer = ink.imagePreviewer.AddComponent<Previewer>();
        previewer.image = Img("Picture", ink.imagePreviewer);
        Btn("Close", ink.imagePreviewer, previewer, "ClosePreviewer");

        ink.DinamicContainer = Bubble("NPC");
        ink.DinamicContainerPlayer = Bubble("Player");
        // The Notice child is parented under the prefab, so it also stays out of the scene roots.
        ink.disconenctContainer = Engine.Prefab(Obj("Disconnected"));
        Text("Notice", ink.disconenctContainer);
        ink.stickerContainer = Engine.Prefab(Img("Sticker", null).gameObject);
        ink.imageContainer = Engine.Prefab(Img("Image", null).gameObject);
        // The Button makes chat images clickable; a clone has no text child, so Host labels it by
        // its object name, "Image(Clone)".
        ink.imageContainer.AddComponent<Button>();
        Img("Picture", ink.imageContainer);
        // With no target, the prefab's button starts without a listener; its Label child gives
        // each clone its label.
        ink.optionButton = Engine.Prefab(Btn("Option", null, null, null));
        ink.optionButton.tag = "OptionButton";
        Text("Label", ink.optionButton);
        day.conversations = new List<GameObject>
        {
            Contact("Supervisor", "Supervisor", new string[0], new[] { "Supervisor_Tutorial", "Supervisor_CaseA" }),
            Contact("Case A", "CaseA", new[] { "CaseA_Day1", "CaseA_Day2", "CaseA_Day3", "CaseA_Day4" }, new[] { "CaseA_GoodEnding" }),
        };
    }

    /// <summary>
    /// Builds one contact prefab: a click calls ContactToChat, and the prefab carries English and
    /// Spanish story lists for its days and endings, with an empty stories list.
    /// </summary>
    static GameObject Contact(string name, string sprite, string[] days, string[] endings)
    {
        GameObject root = Engine.Prefab(Obj(name));
        ContactController contact = root.AddComponent<ContactController>();
        root.AddComponent<Button>().onClick.AddPersistentListener(contact, "ContactToChat");
        contact.contactName = name;
        contact.nameText = Text("Name", root);
        contact.profilePic = Img("Avatar", root);
        // Resources.Load gives null when no PNG by that name exists.
        contact.sprite = Resources.Load<Sprite>("Art/Images/" + sprite);
        contact.NewMessageIndicator = Text("New Message", root, "(new)").gameObject;
        contact.NewMessageIndicator.SetActive(false);
        // For "CaseA_Day1", the English list reads Stories/CaseA_Day1.json and the Spanish list,
        // with suffix "_ES", reads Stories/CaseA_Day1_ES.json.
        contact.storyE = Stories(days, "");
        contact.endingsE = Stories(endings, "");
        contact.storyS = Stories(days, "_ES");
        contact.endingsS = Stories(endings, "_ES");
        contact.stories = new List<TextAsset>();
        return root;
    }

    /// <summary>
    /// Every file is read while the scene is built, so a missing story file throws from the
    /// builder.
    /// </summary>
    static List<TextAsset> Stories(string[] names, string suffix) =>
        names.Select(n => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Stories", n + suffix + ".json")))).ToList();

    // A chat bubble: the transparent text sets the size, the other shows the message.
    static GameObject Bubble(string name)
    {
        GameObject root = Engine.Prefab(Obj(name));
        ContainerController container = root.AddComponent<ContainerController>();
        // Alpha 0 keeps the sizer text out of Host's output and out of the tests' visible-text
        // checks.
        container.sizerText = Text("Sizer", root, alpha: 0);
        container.frontText = Text("Text", root);
        return root;
    }

    /// <summary>
    /// Parents without keeping world position, then sets the active flag; an inactive parent still
    /// hides an active child through activeInHierarchy.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.SetActive(active);
        return g;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text = "", float alpha = 1)
    {
        TextMeshProUGUI t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        t.color = new Color(1, 1, 1, alpha);
        return t;
    }

    static Image Img(string name, GameObject parent, string sprite = null, bool active = true)
    {
        Image image = Obj(name, parent, active).AddComponent<Image>();
        if (sprite != null) image.sprite = Resources.Load<Sprite>("Art/Images/" + sprite);
        return image;
    }

    /// <summary>
    /// The args are stored and passed to the target method on each click, so their count and types
    /// must fit that method.
    /// </summary>
    static GameObject Btn(string name, GameObject parent, UnityEngine.Object target, string method, params object[] args)
    {
        GameObject g = Obj(name, parent);
        Button button = g.AddComponent<Button>();
        if (target != null) button.onClick.AddPersistentListener(target, method, args);
        return g;
    }
}
