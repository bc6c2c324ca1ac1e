// Stand-in for the 2-D toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dTiledSprite): sprite name, colour, scale and size.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public string spriteName { get; set; }

    public Color color { get; set; } = Color.white;
}

public class tk2dSprite : tk2dBaseSprite
{
    public Vector3 scale { get; set; } = Vector3.one;
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}

public class tk2dTiledSprite : tk2dBaseSprite
{
    public Vector2 dimensions { get; set; }
}
