/*
 * Shows one contact in the chat menu and, through ContactToChat, opens its conversation. It
 * switches panels, brings the JSON save up to date with CheckDays, picks story TextAssets in
 * StartConversation and hands them to the StoryTestInk component on GameController. ContactToChat
 * fixes that order, and StoryTestInk.StartConversation runs last. The object named Supervisor
 * takes its stories and case names from saved supervisor records built in CheckDays, not from the
 * per-language lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContactController : MonoBehaviour
{
    [Header("Nombre del contacto")]
    public string contactName;
    [Header("Nombre")]
    public TextMeshProUGUI nameText;
    [Header("Imagen de perfil")]
    public Image profilePic;
    [Header("Imagen")]
    public Sprite sprite;
    [Header("Indicador nuevo mensaje")]
    public GameObject NewMessageIndicator;

    [Header("Archivo Json")]
    public TextAsset story;
    [Header("Archivos Json Español")]
    public List<TextAsset> storyS;
    [Header("Archivos Json Ingles")]
    public List<TextAsset> storyE;
    [Header("Finales Español")]
    public List<TextAsset> endingsS;
    [Header("Fineles Ingles")]
    public List<TextAsset> endingsE;
    /// <summary>
    /// Read once in Start; CheckDays and the records it inserts use this cached day.
    /// </summary>
    private int currentDay;

    /// <summary>
    /// For contacts, StartConversation replaces this with a fresh copy on each call. For the
    /// Supervisor, CheckDays clears and refills it in place, and StoryTestInk receives this same
    /// list object.
    /// </summary>
    public List<TextAsset> stories;
    /// <summary>
    /// Supervisor case names in save-file order, shared by reference with StoryTestInk in the same
    /// way as stories.
    /// </summary>
    private List<string> conversationNames = new List<string>();

    public bool newMessage;

    // Start is called before the first frame update
    void Start()
    {
        currentDay = FindObjectOfType<JsonHelper>().GetCurrentDay();
        nameText.text = contactName;
        profilePic.sprite = sprite;
        if (newMessage)
        {
            NewMessageIndicator.SetActive(true);
        }
    }

    #region StartConversation

    /// <summary>
    /// Sets up StoryTestInk without starting it. CheckDays must run first, because it fills the
    /// Supervisor lists and inserts the day record that SendGoodEnding counts.
    /// </summary>
    public void StartConversation()
    {
        GameObject gameController = GameObject.Find("GameController");
        StoryTestInk gameControllerComponent = gameController.GetComponent<StoryTestInk>();
        if (gameObject.name.Equals("Supervisor"))
        {
            gameControllerComponent.inksJson = stories;
        }
        else
        {
            // Language 0 selects storyE and endingsE; any other value selects storyS and endingsS.
            if (FindObjectOfType<JsonHelper>().GetJsonConversation().Lenguage == 0)
            {
                // A copy, so the Add below leaves storyE itself unchanged.
                stories = new List<TextAsset>(storyE);
                // Appends the first ending when the contact still has its good-ending flag and one
                // more day record than there are story assets. For example, 3 assets and 4 days
                // give 4 - 1 = 3, so endingsE[0] becomes the fourth story; 3 days add nothing.
                if (FindObjectOfType<JsonHelper>().SendGoodEnding(this.gameObject.name, storyE.Count))
                {
                    stories.Add(endingsE[0]);
                }
            }
            else
            {
                stories = new List<TextAsset>(storyS);
                if (FindObjectOfType<JsonHelper>().SendGoodEnding(this.gameObject.name, storyS.Count))
                {
                    stories.Add(endingsS[0]);
                }
            }
            gameControllerComponent.inksJson = stories;
        }
        gameControllerComponent.enabled = true;
        gameControllerComponent.conversationName = this.gameObject.name;
        GameObject contactHeader = GameObject.Find("Contact");
        contactHeader.GetComponentInChildren<TextMeshProUGUI>().text = nameText.text;
        // GetComponentsInChildren lists the Contact object's own Image first if it has one, so
        // index 1 is the next Image down; fewer than two Images throws.
        contactHeader.GetComponentsInChildren<Image>()[1].sprite = sprite;
        if (gameObject.name.Equals("Supervisor"))
        {
            gameControllerComponent.conversationNames = conversationNames;
        }
    }
    #endregion

    /// <summary>
    /// For a contact, adds a day record for currentDay when none exists and DayController lists the
    /// contact for today. For the Supervisor, rebuilds stories and conversationNames from saved
    /// records and saves a Tutorial record on first use.
    /// </summary>
    public void CheckDays()
    {
        Conversations jsonConversation = FindObjectOfType<JsonHelper>().GetJsonConversation();
        string name = this.gameObject.name;
        try
        {
            if (!name.Equals("Supervisor"))
            {
                // FirstOrDefault gives null for a contact with no record yet; reading contact.days
                // then throws, and the catch below creates the record.
                Conversation contact = jsonConversation.conversations.Where(conver => conver.name == name).FirstOrDefault();
                List<string> dayConversations = FindObjectOfType<DayController>().dayConversations;
                // This check keeps a saved day from being added twice, and a contact absent from
                // dayConversations gets no new day.
                if (!contact.days.Any(x => x.Day.Equals(currentDay)) &&
                 dayConversations.Any((x) => x.Equals(name)))
                {
                    FindObjectOfType<JsonHelper>().InsertNewDay(name, currentDay);
                }
            }
            else
            {
                // Cleared in place because StoryTestInk may still hold these list objects.
                stories.Clear();
                conversationNames.Clear();
                if (jsonConversation.supervisor.Any(x => x.Case.Equals("Tutorial")))
                {
                    foreach (var item in jsonConversation.supervisor)
                    {
                        // Maps each case to an ending index: Tutorial 0, Case A to E 1 to 5, Case
                        // G to J 6 to 9; there is no Case F. Records Tutorial, Case A and Case C
                        // give endings 0, 1 and 3; an unlisted case adds no story.
                        switch (item.Case)
                        {
                            case "Tutorial":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[0]);
                                else
                                    stories.Add(endingsS[0]);
                                break;
                            case "Case A":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[1]);
                                else
                                    stories.Add(endingsS[1]);
                                break;
                            case "Case B":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[2]);
                                else
                                    stories.Add(endingsS[2]);
                                break;
                            case "Case C":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[3]);
                                else
                                    stories.Add(endingsS[3]);
                                break;
                            case "Case D":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[4]);
                                else
                                    stories.Add(endingsS[4]);
                                break;
                            case "Case E":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[5]);
                                else
                                    stories.Add(endingsS[5]);
                                break;
                            case "Case G":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[6]);
                                else
                                    stories.Add(endingsS[6]);
                                break;
                            case "Case H":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[7]);
                                else
                                    stories.Add(endingsS[7]);
                                break;
                            case "Case I":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[8]);
                                else
                                    stories.Add(endingsS[8]);
                                break;
                            case "Case J":
                                if (jsonConversation.Lenguage == 0)
                                    stories.Add(endingsE[9]);
                                else
                                    stories.Add(endingsS[9]);
                                break;
                            default:
                                break;
                        }
                        // Every record's case is kept, whether or not the switch added a story for
                        // it.
                        conversationNames.Add(item.Case);
                    }
                    Debug.Log("Cargar conversaciones");
                }
                else
                {
                    // First use: the tutorial is the only story, and the saved Tutorial record for
                    // currentDay sends later calls down the branch above.
                    Debug.Log("Iniciar tutorial");
                    if (jsonConversation.Lenguage == 0)
                        stories.Add(endingsE[0]);
                    else
                        stories.Add(endingsS[0]);
                    conversationNames.Add("Tutorial");
                    FindObjectOfType<JsonHelper>().InsertSuperConversation("Tutorial", currentDay);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.Message);
            // Only a missing contact entry is fixed by retrying; any other failure would recur.
            if (!name.Equals("Supervisor") && !jsonConversation.conversations.Any(conver => conver.name == name))
            {
                // The new record already has currentDay, so the second pass finds it and inserts
                // no extra day.
                FindObjectOfType<JsonHelper>().InsertNewConversation(this.gameObject.name, currentDay);
                CheckDays();
            }
        }
    }

    /// <summary>
    /// Switches the screen to the chat view, then runs CheckDays before StartConversation, which
    /// reads what CheckDays saved and built. StoryTestInk starts only after its stories, name and
    /// enabled flag are set.
    /// </summary>
    public void ContactToChat()
    {
        // Each entry's Finish value becomes the active state of every object whose name equals its
        // ConversationName.
        List<ConversationsChecks> conversationObjectsList = new List<ConversationsChecks>{
            new ConversationsChecks("ScrollView/Conversation", true),
            new ConversationsChecks("ScrollView/Contacts", false),
            new ConversationsChecks("Title", false),
            new ConversationsChecks("Contact", true),
            new ConversationsChecks("Conversation Box", true)
        };

        // Resources.FindObjectsOfTypeAll also returns inactive objects, which GameObject.Find
        // cannot reach, so hidden panels can be switched on.
        GameObject[] objects = Resources.FindObjectsOfTypeAll<GameObject>();
        foreach (var obj in objects)
        {
            foreach (var item in conversationObjectsList)
            {
                if (obj.name.Equals(item.ConversationName))
                {
                    obj.SetActive(item.Finish);
                    break;
                }
            }
        }
        CheckDays();
        StartConversation();
        FindObjectOfType<StoryTestInk>().StartConversation();
    }
}
