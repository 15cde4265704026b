/*
 * Loads per-type object parameters from object-settings.xml in the title container into a static
 * dictionary keyed by ObjectType. Dictionary.Add throws on a type listed twice in the file. It
 * also throws on a second ReadFromFile, because the dictionary persists between calls and is never
 * cleared.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Ascension.GameObjects
{
    public static class GameObjectSettings
    {

        const string loadPath = "object-settings.xml";

        static Dictionary<ObjectType, ObjectInfo> objectParameters = new Dictionary<ObjectType, ObjectInfo>();

        public static Dictionary<ObjectType, ObjectInfo> ObjectParameters { get { return GameObjectSettings.objectParameters; } set { } }

        public static void ReadFromFile()
        {
            List<ObjectInfo> loadedInfo = new List<ObjectInfo>();
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(loadPath)))
            {
                var serializer = new XmlSerializer(typeof(List<ObjectInfo>));
                loadedInfo.AddRange((List<ObjectInfo>)serializer.Deserialize(reader));
            }

            foreach (ObjectInfo parameters in loadedInfo)
            {
                objectParameters.Add(parameters.objectType, parameters);
            }

        }

    }
}
