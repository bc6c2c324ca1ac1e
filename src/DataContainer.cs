using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The data set named by the postfix (A to G), read from the shipped data_&lt;postfix&gt;.json.
/// The postfix starts as the set the pause popup stored, else A.
/// </summary>
public static class DataContainer<T> where T : class
{
    const string DATA_SET_KEY = "DataSet_1.0.17";

    static string postfix;
    static T data;

    static DataContainer()
    {
        EngineHost.OnReset += () =>
        {
            postfix = null;
            data = null;
        };
    }

    public static T Data
    {
        get
        {
            if (data == null)
            {
                Reload();
            }
            return data;
        }
    }

    public static string GetPostfix()
    {
        if (postfix == null)
        {
            postfix = PlayerPrefs.GetString(DATA_SET_KEY, "A");
        }
        return postfix;
    }

    public static void SetPostfix(string _postfix)
    {
        postfix = _postfix;
    }

    public static void Reload()
    {
        string name = string.Format("data_{0}.json", GetPostfix());
        using (Stream stream = typeof(DataContainer<T>).Assembly.GetManifestResourceStream(name))
        using (StreamReader reader = new StreamReader(stream))
        {
            data = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
        }
    }
}
