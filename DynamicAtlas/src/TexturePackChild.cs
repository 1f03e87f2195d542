/*
 * Defines a TexturePack subclass whose only addition is an empty parameterless constructor.
 */
using UnityEngine;
using DynamicAtlas;

namespace DynamicAtlas
{
    public class TexturePackChild : TexturePack
    {
        public TexturePackChild()
        {
        }
    }
}
