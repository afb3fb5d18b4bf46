using System;
using System.Collections;
using System.Collections.Generic;
using Ink.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// Plays ink stories as chat messages, either live with delays and choices or replayed from saved
/// choices.
/// </summary>
public class StoryTestInk : MonoBehaviour
{
    [HideInInspector]
    public List<TextAsset> inksJson;

    private Story story;

    [Header("Este es el nuevo contenedor dinamico")]
    public GameObject DinamicContainer;

    [Header("Este es el nuevo contenedor para el jugador")]
    public GameObject DinamicContainerPlayer;

    [Header("Este es el contenedor para cuando se desconecta")]
    public GameObject disconenctContainer;

    [Header("Estos son los contenedores para el jugador")]
    public List<GameObject> chatPlayerContainers;

    [Header("Estos son los contenedores para el NPC")]
    public List<GameObject> chatNpcContainers;

    [Header("Este es el menu de opciones")]
    public GameObject optionMenu;

    [Header("Este es el boton para el menu de opciones")]
    public GameObject optionButton;

    [Header("Contenedor de los dialogos de conversación")]
    public GameObject conversationContainer;
	
	[Header("Este es el contenedor para los stickers")]
    public GameObject stickerContainer;
    
    [Header("Este es el contenedor para las imagenes")]
    public GameObject imageContainer;
    
    [Header("Este es el previsualizador de imagenes")]
    public GameObject imagePreviewer;

    [Header("Este es el back")] 
    public GameObject back;
	
    [HideInInspector]
    public string conversationName = "";

    private List<int> Choices = new List<int>();

    public List<string> conversationNames = new List<string>();

    private int timer = 1;

    [HideInInspector]
    public int Day = 0;

    public void StartConversation()
    {
        Day = FindObjectOfType<JsonHelper>().GetCurrentDay();

        Conversations jsonConversation = FindObjectOfType<JsonHelper>().GetJsonConversation();
        // Each Supervisor entry picks its story through CaseIndex, while other contacts use the
        // day position as the story index.
        if (conversationName.Equals("Supervisor"))
        {
            foreach (var item in jsonConversation.supervisor)
            {
                //Aqui revisa si ya termino la conversación
                if (FindObjectOfType<JsonHelper>().FinishedConversation(item.Case,item.Day))
                {
                    //aqui definira la conversación dependiendo de las opciones tomadas por el jugador
                    Choices = FindObjectOfType<JsonHelper>().GetSuperChoices(item.Case,item.Day);
                    // A finished entry replays in full at once; only an entry for today plays live.
                    story = new Story(inksJson[CaseIndex(item.Case)].text);
                    StartCoroutine(ReLoadMessages());
                }
                else if (item.Day == Day)
                {
                    //Cargara mensajes especificos segun sea el caso
                    Choices = new List<int>();
                    story = new Story(inksJson[CaseIndex(item.Case)].text);
                    StartCoroutine(LoadMessage());
                }
            }
        }
        else
        {
            foreach (var item in FindObjectOfType<JsonHelper>().GetJsonConversation().conversations)
            {
                
                if (item.name.Equals(conversationName))
                {
                    // inksJson index i must match the i-th saved day of this contact, so the story
                    // list order follows day order.
                    for (int i = 0; i < item.days.Count; i++)
                    {
                        //Aqui revisa si ya termino la conversación
                        if (item.days[i].Finish)
                        {
                            //aqui definira la conversación dependiendo de las opciones tomadas por el jugador
                            Choices = item.days[i].Choises;
                            story = new Story(inksJson[i].text);
                            StartCoroutine(ReLoadMessages());
                        }
                        else
                        {
                            //Cargara mensajes especificos segun sea el caso
                            Choices = new List<int>();
                            story = new Story(inksJson[i].text);
                            StartCoroutine(LoadMessage());
                        }
                    }
                    // Stops after the matching contact so later entries with other names are never
                    // loaded.
                    return;
                }
            }
        }
        
    }

    //Esta función nos ayudara a seleccionar el contenedor de acuerdo al personaje que esta mediendo en el dialogo
    void SelectContainer(string label, string textContent)
    {
        // The first ink tag of a line selects how it is shown; lines with an unknown tag are
        // dropped.
        switch (label.ToLower())
        {
            case "sticker":
                SetImageContainer(textContent,false);
                break;
            case "image":
                SetImageContainer(textContent,true);
                break;
            case "player":
                SetDinamicContainer(textContent.Trim(),true);
                break;
            case "npc":
                SetDinamicContainer(textContent.Trim(), false);
                break;
            case "disconnect":
                SetDisconnectContainer(textContent.Trim());
                break;
        }
    }

    //Esta función nos creara el nuevo contenedor y agregara el texto
    void SetDinamicContainer(string conversationText, bool isPlayer)
    {
        SetTimer(conversationText.Length);
        GameObject auxContainer = isPlayer ? Instantiate(DinamicContainerPlayer) : Instantiate(DinamicContainer);
        auxContainer.GetComponent<ContainerController>().SetTextContainer(conversationText);
        auxContainer.transform.SetParent(GameObject.Find("Content").transform, false);
    }

    void SetTimer(int length)
    {

        // Sets the typing delay in seconds from text length, e.g. 25 characters gives 3 and 100
        // gives 6. Lengths up to 1 fall in no range and keep the previous value.
        if (length> 1 && length <= 20)
        {
            timer = 2;
        }
        else if (length > 20 && length <= 30)
        {
            timer = 3;
        }
        else if (length > 30 && length <= 60 )
        {
            timer = 4;
        }
        else if (length > 60 && length <= 90)
        {
            timer = 5;
        }
        else if (length > 90)
        {
            timer = 6;
        }
    }
    
    //Esta función nos creara el contenedor de dialogos e insertara el texto
    void SelectSizeContainer(string conversationText, bool isPlayer)
    {
        // Picks one of four bubble sizes by length: up to 33, 60, 90, then longer; index 0 to 3 of
        // each list must exist.
        if (conversationText.Length > 1 && conversationText.Length <= 33)
        {
            GameObject conversationContainer = isPlayer ? Instantiate(chatPlayerContainers[0])
                : Instantiate(chatNpcContainers[0]);
            conversationContainer.GetComponentInChildren<TextMeshProUGUI>().text = conversationText.Trim();
            conversationContainer.transform.SetParent(GameObject.Find("Content").transform, false);
            return;
        }
        if (conversationText.Length > 33 && conversationText.Length <= 60)
        {
            GameObject conversationContainer = isPlayer ? Instantiate(chatPlayerContainers[1])
                : Instantiate(chatNpcContainers[1]);
            conversationContainer.GetComponentInChildren<TextMeshProUGUI>().text = conversationText.Trim();
            conversationContainer.transform.SetParent(GameObject.Find("Content").transform, false);
            return;
        }
        if (conversationText.Length > 60 && conversationText.Length <= 90)
        {
            GameObject conversationContainer = isPlayer ? Instantiate(chatPlayerContainers[2])
                : Instantiate(chatNpcContainers[2]);
            conversationContainer.GetComponentInChildren<TextMeshProUGUI>().text = conversationText.Trim();
            conversationContainer.transform.SetParent(GameObject.Find("Content").transform, false);
            return;
        }
        if (conversationText.Length > 90)
        {
            GameObject conversationContainer = isPlayer ? Instantiate(chatPlayerContainers[3])
                : Instantiate(chatNpcContainers[3]);
            conversationContainer.GetComponentInChildren<TextMeshProUGUI>().text = conversationText.Trim();
            conversationContainer.transform.SetParent(GameObject.Find("Content").transform, false);
            return;
        }
    }

    //Esta función creara el aviso de desconectado del recortero
    private void SetDisconnectContainer(string content)
    {
        GameObject disconnectNotice = Instantiate(disconenctContainer);
        disconnectNotice.GetComponentsInChildren<TextMeshProUGUI>()[0].text = content.Trim();
        disconnectNotice.transform.SetParent(GameObject.Find("Content").transform, false);
    }
    
    //Esta función creara los contenedores de imagenes y stickers
    void SetImageContainer(string name ,bool isImage)
    {
        //Esta es la ruta local para cargar las imagenes o los stickers
        Sprite sp = Resources.Load<Sprite>("Art/Images/" + name.Trim());
		
		//Este será el contenedor donde sera guardado el sticker o la imagen
        GameObject container = isImage ? Instantiate(imageContainer) : Instantiate(stickerContainer);
        
        //Una vez creado el contenedor se guardara la imagen en el contenedor
        if (isImage)
        {
            // Image index 1 is used because index 0 is taken to be the container's own background.
            container.GetComponentsInChildren<Button>()[0].onClick.AddListener(delegate
            {
                imagePreviewer.SetActive(true);
                // The click shows the previewer and puts the same sprite into its second image.
                imagePreviewer.GetComponentsInChildren<Image>()[1].sprite = sp;
            });
            
            container.GetComponentsInChildren<Image>()[1].sprite = sp;
        }
        else
        {
            container.GetComponentsInChildren<Image>()[0].sprite = sp;    
        }
        container.transform.SetParent(GameObject.Find("Content").transform, false);
    }
    
    //Esta función cargara el mensaje y lo regresara
    private string LoadStoryChunk()
    {
        if (story.canContinue)
        {
            // Takes all text up to the next choice in one call, so a chunk can hold several lines
            // but only the first tag is used.
            return story.ContinueMaximally();
        }
        else
        {
            return "";
        }
    }

    //Este se cargara si la conversación ya fue completada en la historia
    IEnumerator ReLoadMessages(int index = 0)
    {
        // Replays with no delay and no buttons, feeding back the saved choice indices in order.
        string text = LoadStoryChunk();
        //Si el mensaje esta vacio entonces termino el método a través de una pausa
        if (text.Trim().Length == 0)
        {
            // Stopping every coroutine also ends the other replays or scroll started here.
            StopAllCoroutines();
            FindObjectOfType<ScrollManager>().ScrollToBottom();
            FindObjectOfType<DayController>().FinishConversation(conversationName);
            back.SetActive(true);
        }
        else
        {
            //Esta función hara la instanciación de los mensajes en el contenedor de contenido
            SelectContainer(story.currentTags[0], text);
        
            //Con esta función la conversación se quedara en el índice seleccionado anteriormente
            if (story.currentChoices.Count > 0)
            {
                // Only choices with more than one option were saved, so single options use index 0
                // and do not advance the saved index.
                if (story.currentChoices.Count > 1)
                {
                    //Seleccionara el índice guardado y la conversacion seguira su curso hasta el siguiente STOP
                    story.ChooseChoiceIndex(Choices[index]);
                    index++;
                    StartCoroutine(ReLoadMessages(index));
                }
                else
                {
                    story.ChooseChoiceIndex(0);
                    StartCoroutine(ReLoadMessages(index));
                }
            }
            else
            {
                StartCoroutine(ReLoadMessages(index));
            }
        }
            
        yield return null;
    }

    IEnumerator LoadMessage()
    {
        // Live playback: shows each chunk after its typing delay and waits for the player at real
        // choices.
        string text = LoadStoryChunk();
        //Si el mensaje esta vacio entonces termino el método a través de una pausa
        if (text.Trim().Length == 0)
        {
            StopAllCoroutines();

            //Guarda el resultado de la conversación en un documento JSON
            if (conversationName.Equals("Supervisor"))
            {
                // For the Supervisor, results are saved under the last entry of conversationNames,
                // which must be set before the chat starts.
                FindObjectOfType<JsonHelper>().SaveChoises(conversationNames[conversationNames.Count - 1], Day,Choices);
                FindObjectOfType<JsonHelper>().FinishSuperDay(conversationNames[conversationNames.Count - 1], Day);
            }
            else
            {
                FindObjectOfType<JsonHelper>().SaveDays(conversationName, Day,Choices);
                FindObjectOfType<JsonHelper>().FinishDay(conversationName, Day);
            }

            //Esta función cambiara el valor del boolean a des-conectado
            FindObjectOfType<DayController>().FinishConversation(conversationName);

            try
            {
                // A story without isGoodEnding throws here and is treated as having no ending; a
                // false value records a bad ending and queues a Supervisor chat for the next day.
                if (!(bool)story.variablesState["isGoodEnding"])
                {
                    FindObjectOfType<JsonHelper>().ChangeEnding(conversationName);
                    FindObjectOfType<JsonHelper>().InsertSuperConversation(conversationName,Day+1);
                }
            }
            catch (Exception)
            {
                Debug.Log("No se ha detectado el final del caso");
            }
            Debug.Log("Guardado");
            
            back.SetActive(true);
        }
        else
        {
            // Resetting to 1 means very short lines without a matching range wait one second.
            timer = 1;
            if (back.activeSelf)
            {
                back.SetActive(false);
            }
            //Esta función hara la instanciación de los mensajes en el contenedor de contenido
            SelectContainer(story.currentTags[0], text);
            //Esta función hara el scroll hasta fondo
            FindObjectOfType<ScrollManager>().ScrollChat();

            //Esta pausa sera el tiempo de espera en segundos para cargar el siguiente mensaje
            yield return new WaitForSeconds(timer);
        
            if (story.currentChoices.Count > 0)
            {
                foreach (Choice option in story.currentChoices)
                {
                    
                    // An option containing "continue" advances automatically after one second
                    // instead of showing a button.
                    if (option.text.ToLower().Contains("continue"))
                    {
                        yield return new WaitForSeconds(1f);
                        story.ChooseChoiceIndex(0);
                        StartCoroutine("LoadMessage");
                    }
                    else
                    {
                        optionMenu.SetActive(true);
                        GameObject button = Instantiate(optionButton);
                        button.GetComponentInChildren<TextMeshProUGUI>().text = option.text;
                        button.transform.SetParent(GameObject.Find("Option Menu/Container").transform, false);
                        button.GetComponent<Button>().onClick.AddListener(delegate
                        {
                            // The option count is captured at click time so only multi-option
                            // choices are stored.
                            StartCoroutine(PressButton(option, story.currentChoices.Count));
                        });
                    }
                }
            }
            else
            {
                StartCoroutine("LoadMessage");
            }
        }
    }

    //Esta función destruira todos los mensajes
    public void CleanConversation()
    {
        foreach (Transform child in conversationContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }

    //Esta función destruira los botones de las opciones
    private void ClearOptionButtons()
    {
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("OptionButton");
        foreach (var item in buttons)
        {
            Destroy(item);
        }
    }

    private void SelectStoryChoice(Choice choice, int ChoiceLength)
    {
        // Single options are not recorded, keeping the saved list aligned with how replay reads
        // it.
        if (ChoiceLength > 1)
        {
            Choices.Add(choice.index);
        }
        story.ChooseChoiceIndex(choice.index);
        StartCoroutine("LoadMessage");
    }
    
    //Esta función cambia la propiedad del listener para que no se presionen todos los botones al mismo tiempo
    private void BlockButtons()
    {
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("OptionButton");
            
        foreach (var item in buttons)
        {
            // Disabling every button keeps a second click from choosing again during the 0.3
            // second delay.
            item.GetComponent<Button>().enabled = false;
        }
    }

    IEnumerator PressButton(Choice choice, int ChoiceLength)
    {
        BlockButtons();
        yield return new WaitForSeconds(.3f);
        // Buttons are destroyed before the next chunk so the old options never remain with the new
        // ones.
        ClearOptionButtons();
        SelectStoryChoice(choice, ChoiceLength);
        optionMenu.SetActive(false);
    }
    
    /// <summary>
    /// Maps a case name to its index in inksJson; unknown names give 0.
    /// </summary>
    public int CaseIndex(string Case)
    {
        int index = 0;
        switch (Case)
        {
            case "Tutorial":
                index = 0;
                break;
            case "Case A":
                index = 1;
                break;
            case "Case B":
                index = 2;
                break;
            case "Case C":
                index = 3;
                break;
            case "Case D":
                index = 4;
                break;
            case "Case E":
                index = 5;
                break;
            case "Case G":
                index = 6;
                break;
            case "Case H":
                index = 7;
                break;
            case "Case I":
                index = 8;
                break;
            case "Case J":
                index = 9;
                break;
        }
        return index;
    }
}
