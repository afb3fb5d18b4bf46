/*
 * Keeps the game's save state in one JSON file under Application.persistentDataPath and answers
 * queries about it. Every method goes through GetJsonConversation, which reads and parses the
 * whole file anew, so nothing is cached. Changes are made on that fresh copy and written back in
 * full by Save. Contact records hold one entry per day with a finished flag and saved choice
 * indexes, and supervisor records do the same per case and day.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class JsonHelper : MonoBehaviour
{
    /// <summary>
    /// GetFilePath joins this to Application.persistentDataPath; every read and write uses this
    /// field.
    /// </summary>
    [HideInInspector]
    public string fileName = "InTheLine.json";
    #region Supervisor
    #region Case Choices
    /// <summary>
    /// Returns the Choises list of the first supervisor record matching both case and day, or a new
    /// empty list when none matches.
    /// </summary>
    public List<int> GetSuperChoices(string Case, int Day)
    {
        List<int> choices = new List<int>();

        foreach (var item in GetJsonConversation().supervisor)
        {
            if (item.Case.Equals(Case) && item.Day.Equals(Day))
            {
                choices = item.Choises;
                break;
            }
        }

        return choices;

    }

    /// <summary>
    /// With no break, the last record with this case decides, whatever its day. For example, Case A
    /// on day 2 with choices followed by day 3 without them gives false.
    /// </summary>
    public bool HasSuperChoices(string Case)
    {
        bool hasChoices = false;
        foreach (var item in GetJsonConversation().supervisor)
        {
            if (item.Case.Equals(Case))
            {
                if (item.Choises.Count > 0)
                {
                    hasChoices = true;
                }
                else
                {
                    hasChoices = false;
                }
            }
        }
        return hasChoices;
    }

    #endregion
    #region Finish Supervisor
    /// <summary>
    /// Marks every matching day of every contact with this name as finished, writing the whole file
    /// once per match; no match writes nothing.
    /// </summary>
    public void FinishDay(string name, int day)
    {
        Conversations jsonFile = GetJsonConversation();

        foreach (var conv in jsonFile.conversations)
        {
            if (conv.name.Equals(name))
            {
                foreach (var item in conv.days)
                {
                    if (item.Day.Equals(day))
                    {
                        item.Finish = true;
                        Save(jsonFile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Find returns null when no record matches case and day, and setting Finish on it throws
    /// before anything is saved.
    /// </summary>
    public void FinishSuperDay(string name, int day)
    {
        Conversations jsonFile = GetJsonConversation();

        jsonFile.supervisor.Find(x => x.Case.Equals(name) && x.Day.Equals(day)).Finish = true;
        Save(jsonFile);
    }
    #endregion
    #endregion

    /// <summary>
    /// Only the first contact with this name is searched. The result is that day's saved list, or a
    /// new empty list when the contact or day is missing.
    /// </summary>
    public List<int> GetDaysChoices(string name, int day)
    {
        List<int> choices = new List<int>();
        Conversations conversations = GetJsonConversation();

        foreach (var item in conversations.conversations)
        {
            if (item.name.Equals(name))
            {
                foreach (var dayItem in item.days)
                {
                    if (dayItem.Day.Equals(day))
                    {
                        choices = dayItem.Choises;
                        break;
                    }
                }
                break;
            }
        }
        return choices;
    }

    #region Save Conversations S

    /// <summary>
    /// Throws when no contact has this name, since Find then returns null.
    /// </summary>
    public bool HasGoodEnding(string name)
    {
        return GetJsonConversation().conversations.Find(x => x.name.Equals(name)).isGoodEnding;
    }

    /// <summary>
    /// True only for a contact still flagged for a good ending whose day count minus one equals
    /// length, the number of story assets the caller holds. The file is read twice: once here and
    /// once in HasGoodEnding.
    /// </summary>
    public bool SendGoodEnding(string name, int length)
    {

        bool hasGoodEnding = false;
        Conversations jsonConversation = GetJsonConversation();

        if (this.HasGoodEnding(name))
        {
            foreach (var item in jsonConversation.conversations)
            {
                if (item.name.Equals(name))
                {
                    //Resta por la descripción del caso
                    if (item.days.Count() - 1 == length)
                    {
                        hasGoodEnding = true;
                    }
                }
            }
        }
        return hasGoodEnding;
    }

    public bool CheckDay(string name, int day)
    {
        bool hasDay = false;
        Conversations conversations = GetJsonConversation();

        foreach (var item in conversations.conversations)
        {
            if (item.name.Equals(name))
            {
                foreach (var dayItem in item.days)
                {
                    if (dayItem.Day.Equals(day))
                    {
                        hasDay = true;
                    }
                }
                break;
            }
        }

        return hasDay;
    }

    /// <summary>
    /// Reads and parses the whole file on every call, so each caller gets its own copy, and changes
    /// reach disk only through Save. FromJsonOverwrite leaves fields missing from the text at their
    /// initial values, such as Day = 1.
    /// </summary>
    public Conversations GetJsonConversation()
    {
        Conversations jsonConversation = new Conversations();

        JsonUtility.FromJsonOverwrite(ReadJSON(), jsonConversation);
        return jsonConversation;
    }

    /// <summary>
    /// Replaces the choices of one contact day and saves at once; when the contact or day is
    /// missing, nothing is written.
    /// </summary>
    public void SaveDays(string name, int day, List<int> choices)
    {
        Conversations jsonConversation = GetJsonConversation();

        foreach (var conver in jsonConversation.conversations)
        {
            if (conver.name.Equals(name))
            {
                foreach (var item in conver.days)
                {
                    if (item.Day.Equals(day))
                    {
                        item.Choises = choices;
                        Save(jsonConversation);
                        return;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Throws without saving when no supervisor record matches case and day.
    /// </summary>
    public void SaveChoises(string Case, int Day, List<int> Choises)
    {
        Conversations jsonConversation = GetJsonConversation();

        jsonConversation.supervisor.Find(x => x.Case.Equals(Case) && x.Day.Equals(Day)).Choises = Choises;

        Save(jsonConversation);
    }

    public bool HasSaveChoices(string name, int day)
    {
        bool hasChoices = false;

        foreach (var item in GetJsonConversation().conversations)
        {
            if (item.name.Equals(name))
            {
                foreach (var dayItem in item.days)
                {
                    if (dayItem.Day.Equals(day))
                    {
                        //Si los hay regresa true
                        if (dayItem.Choises.Count > 0)
                        {
                            hasChoices = true;
                            break;
                        }
                        else
                        {
                            hasChoices = false;
                            break;
                        }
                    }
                }
                break;
            }
        }
        return hasChoices;
    }
    #endregion

    #region Insert Conversation
    /// <summary>
    /// Appends a contact with one day entry without checking for an existing record of the same
    /// name; CheckDays calls it only after its lookup has failed.
    /// </summary>
    public void InsertNewConversation(string name, int day)
    {
        Conversations jsonConversation = GetJsonConversation();
        Conversation newConv = new Conversation();
        Days newDay = new Days();
        newConv.name = name;
        newConv.days = new List<Days>();
        newDay.Day = day;
        newConv.days.Add(newDay);
        jsonConversation.conversations.Add(newConv);
        Save(jsonConversation);
    }

    //Esta de a cuerdo con el dia en que inicio
    public void InsertNewDay(string name, int day)
    {
        // Adds the day to every contact with this name and saves even when none matched. It does
        // not test whether the day already exists; CheckDays does that before calling.
        Conversations jsonConversation = GetJsonConversation();
        foreach (var conver in jsonConversation.conversations)
        {
            if (conver.name.Equals(name))
            {
                Days newDay = new Days
                {
                    Day = day,
                    Finish = false,
                    Choises = new List<int>()
                };
                conver.days.Add(newDay);
            }
        }
        Save(jsonConversation);
    }

    /// <summary>
    /// Appends a supervisor record with Finish false; duplicates of case and day are not checked.
    /// </summary>
    public void InsertSuperConversation(string Case, int Day)
    {
        Conversations jsonConversation = GetJsonConversation();

        SupervisorConversations newConv = new SupervisorConversations();
        newConv.Case = Case;
        newConv.Day = Day;

        jsonConversation.supervisor.Add(newConv);
        Save(jsonConversation);

    }
    #endregion


    /// <summary>
    /// Lists Supervisor and each contact ordered by their latest day, newest first.
    /// </summary>
    public List<string> GetConversation()
    {
        Conversations jsonFile = GetJsonConversation();

        List<ConversationXDay> conversations = new List<ConversationXDay>();

        // Max throws on an empty sequence, so at least one supervisor record and at least one day
        // per contact are expected.
        int superMaxDay = jsonFile.supervisor.Select(maxday => maxday.Day).Max();
        conversations.Add(new ConversationXDay("Supervisor", superMaxDay));

        foreach (var conv in jsonFile.conversations)
        {
            int maxDay = conv.days.Select(dayItem => dayItem.Day).Max();
            conversations.Add(new ConversationXDay(conv.name, maxDay));
        }
        // OrderByDescending keeps ties in insertion order: Supervisor at day 2, A at 3 and B at 2
        // give A, Supervisor, B.
        return conversations.OrderByDescending(x => x.MaxDay).Select(x => x.ConversationName).ToList();
    }

    /// <summary>
    /// With no break, the last record with this case wins, whatever its day.
    /// </summary>
    public List<int> GetSupervisorConversationChoises(string name)
    {
        List<int> choices = new List<int>();
        foreach (var item in GetJsonConversation().supervisor)
        {
            if (item.Case.Equals(name))
            {
                choices = item.Choises;
            }
        }
        return choices;
    }

    /// <summary>
    /// Matches Case against contact names and clears that contact's good-ending flag, which stops
    /// SendGoodEnding from adding the ending; throws if no contact matches.
    /// </summary>
    public void ChangeEnding(string Case)
    {
        Conversations jsonFile = GetJsonConversation();

        jsonFile.conversations.Find(x => x.name.Equals(Case)).isGoodEnding = false;
        Save(jsonFile);
    }

    public int GetCurrentDay()
    {
        return GetJsonConversation().Day;
    }

    /// <summary>
    /// Serializes the whole state and overwrites the file.
    /// </summary>
    public void Save(Conversations jsonFile)
    {
        string json = JsonUtility.ToJson(jsonFile);
        WriteToFile(fileName, json);

    }

    /// <summary>
    /// Unlike CreateJson, this overwrites any existing file, replacing saved progress with a
    /// default state.
    /// </summary>
    public void CreateNewJsonFile()
    {
        Debug.Log("Creando Archivo");
        Conversations newconversations = new Conversations();
        string json = JsonUtility.ToJson(newconversations);
        using (StreamWriter sw = new StreamWriter(new FileStream(GetFilePath(fileName), FileMode.Create)))
        {
            sw.Write(json);
        }
    }

    public bool HasConversation()
    {
        bool has = false;
        Conversations jsonConversation = GetJsonConversation();
        if (jsonConversation.conversations.Count() > 0 || jsonConversation.supervisor.Count() > 0)
        {
            has = true;
        }
        else
        {
            has = false;
        }
        return has;
    }

    /// <summary>
    /// Searches supervisor records only; the catch turns a missing record, whose Finish read
    /// throws, into false.
    /// </summary>
    public bool FinishedConversation(string name, int day)
    {
        Conversations jsonConversation = GetJsonConversation();
        bool hasFinish = false;

        try
        {
            hasFinish = jsonConversation.supervisor.Find(x => x.Case.Equals(name) && x.Day.Equals(day)).Finish;
        }
        catch (Exception)
        {
            hasFinish = false;
        }

        return hasFinish;
    }

    /// <summary>
    /// Writes a default state only when no file exists, so saved progress survives.
    /// </summary>
    public void CreateJson()
    {
        string path = GetFilePath(fileName);
        if (!File.Exists(path))
        {
            Debug.Log("No exite archivo, creando");
            Conversations conversations = new Conversations();
            string json = JsonUtility.ToJson(conversations);
            using (StreamWriter sw = new StreamWriter(new FileStream(path, FileMode.Create)))
            {
                sw.Write(json);
            }
        }
        else
        {
            Debug.Log("El archivo ya esta creado");
        }
    }

    /// <summary>
    /// The path comes from the fileName field, and FileMode.Create truncates an existing file
    /// before writing.
    /// </summary>
    public void WriteToFile(string fileName, string json)
    {
        using (StreamWriter sw = new StreamWriter(new FileStream(GetFilePath(this.fileName), FileMode.Create)))
        {
            sw.Write(json);
        }
    }

    /// <summary>
    /// Logs a warning and returns an empty string when the file is missing.
    /// </summary>
    public string ReadJSON()
    {
        string json;
        string path = GetFilePath(fileName);

        if (File.Exists(path))
        {
            using (StreamReader sr = new StreamReader(path))
            {
                json = sr.ReadToEnd();
            }
        }
        else
        {
            Debug.LogWarning("No existe el archivo");
            return "";
        }
        return json;
    }

    public string GetFilePath(string fileName)
    {
        string path = Application.persistentDataPath + "/" + fileName;
        return path;
    }
}

//Auxiliar
public class ConversationXDay
{
    /// <summary>
    /// Pairs a conversation name with its latest day so GetConversation can sort them.
    /// </summary>
    public string ConversationName;
    public int MaxDay;

    public ConversationXDay(string name, int day)
    {
        this.ConversationName = name;
        this.MaxDay = day;
    }
}

#region JSON Class
//JSON
[System.Serializable]
public class Conversations
{
    /// <summary>
    /// Root of the save file; ContactController picks storyE and endingsE when Lenguage is 0.
    /// </summary>
    public int Lenguage;
    public int volume;
    public List<SupervisorConversations> supervisor;
    public List<Conversation> conversations;
    /// <summary>
    /// Initial value for a new file, and kept by FromJsonOverwrite when the text has no Day.
    /// </summary>
    public int Day = 1;
}

#region Conversations class
[System.Serializable]
public class Conversation
{
    public string name;
    public List<Days> days;
    /// <summary>
    /// Starts true; ChangeEnding sets it false.
    /// </summary>
    public bool isGoodEnding = true;
}

[System.Serializable]
public class Days
{
    public int Day;
    public bool Finish;
    public List<int> Choises;
}
#endregion

#region Supervisor Class
[System.Serializable]
public class SupervisorConversations
{
    public string Case;
    public bool Finish;
    public int Day;
    /// <summary>
    /// Choice indexes saved per case and day by SaveChoises.
    /// </summary>
    public List<int> Choises;
}
#endregion
#endregion
