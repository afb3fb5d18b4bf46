/*
 * Tracks which contacts and conversations the chat screen shows for the saved day, and decides
 * when that day may end. Start reads the day from JsonHelper and runs DayControllerSelection,
 * which fills dayConversations and the contact order and then draws the contacts.
 * FinishConversation sets flags that CheckAllDayConversations reads: it either moves the first
 * unfinished conversation to the top or saves the next day and loads a scene. The order list and
 * flags live only in this object, so a scene reload starts them fresh.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DayController : MonoBehaviour
{
    [Header("Contenedor de contactos")]
    public GameObject ContactContainer;
    
    //Este nos indicara cuales conversaciones fueron terminadas ese día
    private List<ConversationsChecks> ConversationList = new List<ConversationsChecks>()
    {
         new ConversationsChecks("Supervisor", false),
         new ConversationsChecks("Case A", false),
         new ConversationsChecks("Case B", false),
         new ConversationsChecks("Case C", false),
         new ConversationsChecks("Case D", false),
         new ConversationsChecks("Case E", false),
         new ConversationsChecks("Case G", false),
         new ConversationsChecks("Case H", false),
         new ConversationsChecks("Case I", false),
         new ConversationsChecks("Case J", false),
    };

    //Estas son las conversaciones que se activaran para el día actual
    public List<string> dayConversations = new List<string>();
    
    //Esta lista nos indicara el orden de los contactos segun cual fue el ultimo mensaje guardado
    private List<string> orderConversation = new List<string>();

    //Este es el día actual
    private int CurrentDay;

    public int GetCurrentDay { get { return CurrentDay; } }

    [Header("Conversaciones")]
    public List<GameObject> conversations = new List<GameObject>();

    [Header("Texto del día")]
    public TextMeshProUGUI textDay;

    /// <summary>
    /// Set on day 5 with a bad Case A ending and on day 6 with a good one; it makes
    /// CheckAllDayConversations run EndAlpha instead of LoadNextDay.
    /// </summary>
    public bool endAlpha = false;

    // Start is called before the first frame update
    void Start()
    {
        CurrentDay = FindObjectOfType<JsonHelper>().GetCurrentDay();
        // Day 3, for example, shows "Day: " on one line and "3" on the next.
        textDay.text = "Day: " + '\n' + CurrentDay;
        Debug.Log("Día:" + GetCurrentDay);
        DayControllerSelection();
    }

    public void CleanContacts()
    {
        foreach (Transform child in ContactContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Moves name to the front of orderConversation without adding a second entry for a listed
    /// name: [Case A, Supervisor] with Supervisor gives [Supervisor, Case A], and an unlisted name
    /// is inserted at the front. Only the list changes; the screen shows it after DrawContacs runs
    /// again.
    /// </summary>
    public void ReOrderContacts(string name)
    {
        if (orderConversation.Count > 0)
        {
            bool isListed = false;
            foreach (var item in orderConversation)
            {
                if (item.Equals(name))
                {
                    isListed = true;
                    break;
                }
            }

            if (isListed)
            {
                orderConversation.Remove(name);
                orderConversation.Insert(0,name);
            }
            else
            {
                orderConversation.Insert(0, name);
            }

        }
        else
        {
            orderConversation.Add(name);
        }
    }

    //Esta función se encargara de ordenar los contactos segun el ultimo mensaje respondido
    public void DrawContacs()
    {
        // For each name, front to back, instantiates the first prefab in conversations whose
        // GameObject name matches, so names without a prefab are skipped.
        foreach (var contactName in orderConversation)
        {
            foreach (var contact in conversations)
            {
                if (contact.name.Equals(contactName))
                {
                    GameObject auxContact = Instantiate(contact);
                    auxContact.name = contactName;

                    //Este Replugin sirve para ver si aún hay mensajes no recibidos: Algo así como un SetNewMessage
                    if (orderConversation.FindIndex((x) => x.Equals(contactName)) == 0)
                    {
                        // Only the contact at index 0, the most recently moved to the front, shows
                        // the new-message indicator.
                        auxContact.GetComponent<ContactController>().NewMessageIndicator
                            .SetActive(true);
                    }
                    else
                    {
                        auxContact.GetComponent<ContactController>().NewMessageIndicator
                            .SetActive(false);
                    }
                    // Parents the copy under the object named Content, looked up by name each
                    // time, keeping its local layout values.
                    auxContact.transform.SetParent(GameObject.Find("Content").transform, false);
                    break;
                }
            }
        }
    }
    
    
    //Esta función se encargara de cargar las conversaciones segun el día
    public void DayControllerSelection()
    {
        // Each day sets which conversations must finish before it ends and the contact order; any
        // other day adds nothing, leaving dayConversations empty.
        switch (CurrentDay)
        {
            case 1:
                // Day 1 needs both Supervisor and Case A finished, but only Supervisor is placed
                // in the contact list.
                dayConversations.Add("Supervisor");
                ReOrderContacts("Supervisor");
                dayConversations.Add("Case A");
                break;
            case 2:
                orderConversation = FindObjectOfType<JsonHelper>().GetConversation();
                // Only day 2 reverses the saved order; days 3 and 4 use it as saved.
                orderConversation.Reverse();
                dayConversations.Add("Case A");
                break;
            case 3:
                orderConversation = FindObjectOfType<JsonHelper>().GetConversation();
                dayConversations.Add("Case A");
                break;
            case 4:
                orderConversation = FindObjectOfType<JsonHelper>().GetConversation();
                dayConversations.Add("Case A");
                break;
            case 5:
                // Without a good Case A ending the Supervisor conversation plays and the game then
                // ends; with one the saved day advances at once and the scene reloads, reaching
                // day 6.
                if (!FindObjectOfType<JsonHelper>().HasGoodEnding("Case A"))
                {
                    orderConversation = FindObjectOfType<JsonHelper>().GetConversation();
                    dayConversations.Add("Supervisor");
                    endAlpha = true;
                }
                else
                {
                    Conversations conversations = FindObjectOfType<JsonHelper>().GetJsonConversation();
                    conversations.Day++;
                    
                    //Una vez finalizado el caso actualizo el día
                    FindObjectOfType<JsonHelper>().Save(conversations);
                    StartCoroutine(LoadNextDay());
                }
                break;
            case 6:
                if (FindObjectOfType<JsonHelper>().HasGoodEnding("Case A"))
                {
                    orderConversation = FindObjectOfType<JsonHelper>().GetConversation();
                    dayConversations.Add("Case A");
                    endAlpha = true;
                }
                break;
            default:
                break;
        }
        DrawContacs();
    }

    //Esta función define cuales conversaciones ya fueron terminadas
    public void FinishConversation(string name)
    {
        // Marks the first tracked entry with that exact name; names not in ConversationList change
        // nothing.
        foreach (var conversation in ConversationList)
        {
            if (conversation.ConversationName.Equals(name))
            {
                conversation.Finish = true;
                break;
            }
        }
    }
    
    //Esta función verifica si ya fueron terminadas todas las conversaciones del día
    public void CheckAllDayConversations()
    {
        // Example: on day 1 with Supervisor finished but Case A not, the loop stops at Case A and
        // moves it to the top; with both finished, or with an empty dayConversations, the day
        // advances.
        bool canChangeDay = true;

        foreach (var conversationName in dayConversations)
        {
            ConversationsChecks conversationCheck =
                ConversationList.Find((x) => x.ConversationName.Equals(conversationName));
            if (conversationCheck.Finish.Equals(false))
            {
                ReOrderContacts(conversationName);
                canChangeDay = false;
                break;
            }
        }
        
        if (canChangeDay)
        {
            Conversations jsonConversation = FindObjectOfType<JsonHelper>().GetJsonConversation();
            // The day is saved before the scene change starts, so when LoadNextDay reloads this
            // scene Start reads the new day.
            jsonConversation.Day++;
            
            //Una vez finalizado el caso actualizo el día
            FindObjectOfType<JsonHelper>().Save(jsonConversation);
            
            if (endAlpha)
            {
                StartCoroutine(EndAlpha());
            }
            else
            {
                StartCoroutine(LoadNextDay());
            }
        }
        else
        {
            Debug.Log("Una conversación aun no esta finalizada");
        }
    }

    public void checkDay()
    {
        // Adds a saved entry for the current day only for tracked conversations that JsonHelper
        // reports as missing.
        foreach (var item in ConversationList)
        {
            if (!FindObjectOfType<JsonHelper>().CheckDay(item.ConversationName,GetCurrentDay))
            {
                FindObjectOfType<JsonHelper>().InsertNewDay(item.ConversationName,GetCurrentDay);
            }
        }
    }

    
    IEnumerator LoadNextDay()
    {
        Debug.Log("Cambio de día");
        // FadeOut blacks out the screen over about one second; the two-second wait lets it finish
        // before this scene is reloaded by build index.
        FindObjectOfType<FadeController>().FadeOut();
        
        yield return new WaitForSeconds(2f);
        
        int currentSceneIndex = SceneManager.GetActiveScene().buildIndex;
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(currentSceneIndex);
        
        while (asyncLoad.isDone == false)
        {
            yield return null;
        }
    }

    IEnumerator EndAlpha()
    {
        // Holds the final image for six seconds, then loads the scene with build index 0.
        FindObjectOfType<FadeController>().finalImage.SetActive(true);
        
        yield return new WaitForSeconds(6f);
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(0);
        while (asyncLoad.isDone == false)
        {
            yield return null;
        }
    }
    
}
