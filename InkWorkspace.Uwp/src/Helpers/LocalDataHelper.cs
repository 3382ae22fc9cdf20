using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Windows.Storage;

namespace InkWorkspace.Uwp.Helpers;

/// <summary>
/// Keeps lists as JSON files in the app's local folder.
/// </summary>
public static class LocalDataHelper
{
    /// <summary>
    /// A file that does not exist yet loads as a new, empty T.
    /// </summary>
    public static async Task<T> LoadAsync<T>(string fileName) where T : new()
    {
        var item = await ApplicationData.Current.LocalFolder.TryGetItemAsync(fileName);
        if (item is not StorageFile file)
        {
            return new T();
        }

        return JsonConvert.DeserializeObject<T>(await FileIO.ReadTextAsync(file)) ?? new T();
    }

    public static async Task SaveAsync<T>(string fileName, T value)
    {
        var file = await ApplicationData.Current.LocalFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
        await FileIO.WriteTextAsync(file, JsonConvert.SerializeObject(value));
    }
}
