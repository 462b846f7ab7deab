using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace AnimationLibrary
{
    /// <summary>
    /// This class instructs the content pipeline in how to serialize AnimatedSprite instances.
    /// </summary>
    public class AnimatedSpriteReader : ContentTypeReader<AnimatedSprite>
    {
        /// <summary>
        /// Returns an AnimatedSprite ready to use.
        /// </summary>
        /// <param name="input">The input stream.</param>
        /// <param name="existingInstance">The instance to fill.</param>
        /// <returns>The completed AnimatedSprite.</returns>
        protected override AnimatedSprite Read(ContentReader input, AnimatedSprite existingInstance)
        {
            // set up the serializer to handle the desired type.
            XmlSerializer serializer = new XmlSerializer(typeof(AnimatedSprite));

            // read out the preferred asset type and ignore it, since we don't care.
            input.ReadString();

            // read out the asset, which should be an XML stream
            string xmlPayload = input.ReadString();

            // make a stream from the payload.
            StringReader stream = new StringReader(xmlPayload);

            // attempt to deserialize it into an AnimatedSprite and return it.
            return (AnimatedSprite)serializer.Deserialize(stream);
        }
    }
}
