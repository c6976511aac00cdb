// Stand-in for 2D Toolkit (global namespace): sprite collections, sprites, tiled sprites and text meshes as plain
// state holders (sprite id/name, colour, text). A name not in the collection is added to it, since no art is loaded;
// a sprite without a collection gets one on its own object.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
        var definitions = new List<tk2dSpriteDefinition>(spriteDefinitions) { new tk2dSpriteDefinition { name = name } };
        spriteDefinitions = definitions.ToArray();
        return spriteDefinitions.Length - 1;
    }
}

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = Color.white;

    public tk2dSpriteCollectionData Collection
    {
        get => collection;
        set => collection = value;
    }

    public int spriteId
    {
        get => _spriteId;
        set => _spriteId = value;
    }

    public Color color
    {
        get => _color;
        set => _color = value;
    }

    public tk2dSpriteDefinition CurrentSprite =>
        collection != null && _spriteId >= 0 && _spriteId < collection.spriteDefinitions.Length ? collection.spriteDefinitions[_spriteId] : null;

    /// <summary>
    /// Returns true for any name, since an unknown name is added; 2D Toolkit's SetSprite returns
    /// false when the collection has no sprite of that name.
    /// </summary>
    public bool SetSprite(string spriteName)
    {
        if (collection == null) collection = gameObject.AddComponent<tk2dSpriteCollectionData>();
        _spriteId = collection.GetSpriteIdByName(spriteName);
        return true;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        collection = newCollection;
        return SetSprite(spriteName);
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dTiledSprite : tk2dBaseSprite
{
}

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";
    [SerializeField] Color _color = Color.white;

    public string text
    {
        get => _text;
        set => _text = value;
    }

    public Color color
    {
        get => _color;
        set => _color = value;
    }
}
