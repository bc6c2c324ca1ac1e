/*
 * Short pooled pop-up effects. NewBestScore grows its image to the given scale, holds it, then
 * grows it further while fading out, returns itself to the pool and calls BlockJam.ShowNewBest.
 * ScoreFeedback shows "+score" text that grows in, fades and goes back to the pool. Its Show path
 * first pushes the text back inside the camera's horizontal view, a step that ShowPerfect skips.
 */
using UnityEngine;
using Holoville.HOTween;

public class NewBestScore : BMRecycler {
  private const float ANIMATION_SEC = 0.5f;
  private const float ANIMATION_SEC2 = 0.3f;

  public SpriteRenderer image;
  BlockJam blockJam;
  
  /// <summary>
  /// The BlockJam reference is kept so the fade's callback can call ShowNewBest.
  /// </summary>
  public void Show(float _scale, BlockJam _blockJam) {
    blockJam = _blockJam;
    SetColor(Color.white);
    Animate(_scale, EaseType.EaseOutBack);
  }
  
  void SetColor(Color _color) {
    image.color = _color;
  }
  
  void Animate(float _scale, EaseType easeType) {
    image.transform.localScale = Vector3.zero;
    
    Sequence seq = new Sequence();
    TweenParms pam;
      
    pam = new TweenParms()
      .Prop("localScale", Vector3.one * _scale).Ease(easeType);
    // With ANIMATION_SEC at 0.5, the image grows from zero over 0.5 s; at 2.0 s it grows to 1.4×
    // and fades to alpha 0 over 0.4 s at the same time.
    seq.Insert(0.0f, HOTween.To(image.transform, ANIMATION_SEC, pam));
    
    pam = new TweenParms()
      .Prop("localScale", (Vector3.one * _scale) * 1.4f)
      .Ease(EaseType.EaseInOutBack)
      .OnComplete(()=>{
        BMPool.Abandon(gameObject);
      });
    seq.Insert(ANIMATION_SEC*4, HOTween.To(image.transform, 0.4f, pam));
    

    
		Color destColor = image.color;
		pam = new TweenParms()
			.Prop("color", new Color(destColor[0], destColor[1], destColor[2], 0f)).Ease(EaseType.Linear)
			.OnComplete(()=> {
			  BMPool.Abandon(gameObject);
			  // ShowNewBest is called from the fade's callback, once the image has faded out.
			  blockJam.ShowNewBest();
			});
		seq.Insert(ANIMATION_SEC*4, HOTween.To(image, 0.4f, pam));
		
		seq.Play();
  }
}

public class ScoreFeedback : BMRecycler {
  private const float ANIMATION_SEC = 0.5f;
  private const float ANIMATION_SEC2 = 0.3f;
  
  public TMPro.TextMeshPro label;
  
  public void Show(int _score, float _scale) {
    SetLabel(_score);
    SetColor(Color.white);
    SetScale(_scale);
    CheckAndFixOutOfCameraBounds();
    Animate();
  }
  
  public void ShowPerfect(int _score, float _scale) {
    SetLabel(_score);
    SetColor(Color.white);
    SetScale(_scale);
    Animate();
  }
  
  void SetLabel(int _score) {
    label.text = string.Format("+{0}", _score.ToString());
  }
  
  void SetColor(Color _color) {
    label.color = _color;
  }
  
  void SetScale(float _scale) {
    transform.localScale = Vector3.one * _scale;
  }
  
  /// <summary>
  /// Moves the text sideways by how far its render bounds pass the left or right edge of the
  /// camera's view; e.g. a right edge at 5 and bounds reaching 5.6 move x by −0.6. Only one side is
  /// corrected, the right side first.
  /// </summary>
  void CheckAndFixOutOfCameraBounds() {
    Bounds renderBounds = Scene.GetRenderBound(gameObject);
    float maxBounds = Scene.SceneCamera.ViewportToWorldPoint(Vector3.right).x;
		float minBounds = Scene.SceneCamera.ViewportToWorldPoint(Vector3.zero).x;
		
		float objectMax = renderBounds.max.x;
		float objectMin = renderBounds.min.x;
		
		Vector3 pos = transform.localPosition;
		if (objectMax > maxBounds) {
		  pos.x -= (objectMax - maxBounds);
		} else if (objectMin < minBounds) {
		  pos.x -= (objectMin - minBounds);
		}
		// z is reset to 0 each time, whatever the position had before.
		pos.z = 0.0f;
		transform.localPosition = pos;
  }
  
  void Animate() {
    Vector3 scale = transform.localScale;
    transform.localScale = Vector3.zero;
    
    Sequence seq = new Sequence();
    TweenParms pam;
    
    pam = new TweenParms()
      .Prop("localScale", scale).Ease(EaseType.EaseInOutBack);
    // The text grows from zero between 0.2 s and 0.7 s, fades from 1.2 s to 1.6 s, and then goes
    // back to the pool.
    seq.Insert(ANIMATION_SEC*0.4f, HOTween.To(transform, ANIMATION_SEC, pam));
    
		Color destColor = label.color;
		pam = new TweenParms()
			.Prop("color", new Color(destColor[0], destColor[1], destColor[2], 0f)).Ease(EaseType.Linear)
			.OnComplete(()=> {
			  BMPool.Abandon(gameObject);
			});
		seq.Insert(ANIMATION_SEC*2.4f, HOTween.To(label, 0.4f, pam));
		
		seq.Play();
  }
}
