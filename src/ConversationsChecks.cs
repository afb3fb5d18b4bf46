/// <summary>
/// Este objeto nos indica si este día ya fueron visitadas las conversaciones
/// </summary>
public class ConversationsChecks
{
    //Campo que sera tomado en cuenta como nombre de la conversación
    public string ConversationName = "";

    //Este indicador se activara hasta que el jugador termine la conversación
    public bool Finish; 
    /// <summary>
    /// Finish starts false for every entry, so a new day requires each conversation to be completed
    /// again.
    /// </summary>
    public ConversationsChecks(string name, bool Finish)
    {
        ConversationName = name;
        this.Finish = Finish;
    }
}
