/*
 * Holds one tile's look: the sprite name, a colour shared by sprite and star, the visibility of
 * star and drop shadow, and a short eased scale tween.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// One tile of a Block, pooled as "blockTile" (and "questBlockTile" for the quest list).
/// </summary>
public class BlockTile : BMRecycler
{
    public tk2dSprite sprite;
    public tk2dSprite star;
    public GameObject dropShadow;

    private bool hasStar;

    public bool HasStar
    {
        get { return hasStar; }
    }

    public void SetSprite(string _spriteName)
    {
        sprite.spriteName = _spriteName;
    }

    public void SetColor(Color _color)
    {
        sprite.color = _color;
        star.color = _color;
    }

    public void SetStar(bool _hasStar)
    {
        hasStar = _hasStar;
        // The flag and the star's visibility change together, so HasStar matches what is shown.
        star.gameObject.SetActive(_hasStar);
    }

    public void ActiveDropShadow(bool _active)
    {
        dropShadow.SetActive(_active);
    }

    public void AnimateScale(float _scale)
    {
        string id = string.Format("{0}_scale", GetInstanceID());
        // The id is per instance, so this kill stops only this tile's earlier scale tween; the new
        // tween then starts from wherever that one left the scale.
        HOTween.Kill(id);
        TweenParms parms = new TweenParms()
            .Prop("localScale", Vector3.one * _scale)
            .Id(id)
            .Ease(EaseType.EaseOutQuad);
        HOTween.To(transform, 0.1f, parms);
    }

    public void ShowMagicBlock()
    {
        sprite.spriteName = "block_magic";
    }
}
