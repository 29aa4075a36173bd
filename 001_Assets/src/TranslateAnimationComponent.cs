/*
 * Slides the object from its position at the time Distance is set to that position plus Distance.
 * Set the position first, then Distance. Each FixedUpdate lerps by timeDelta / Duration, and
 * timeDelta advances at 1.2 times time speed. So Duration 1.2 reaches the end after 1 s. Lerp
 * clamps the ratio, so the object then stays at the end point.
 */
using UnityEngine;

public class TranslateAnimationComponent : MonoBehaviour
{
    #region Constants

    public const float SPEED = 1.2f;

    #endregion Constants

    #region Fields (Private)

    private Vector3 from;

    private Vector3 to;

    private float timeDelta = 0f;

    #endregion Fields (Private)
    #region Properties (Public)

    public float Duration { get; set; }
    public Vector3 Distance {
        set {
            this.from = this.transform.localPosition;
            this.to = this.from + value;
        }
    }

    #endregion Properties (Public)

    #region Methods (Private)
    
    private void FixedUpdate() {
        var ratio = this.timeDelta / this.Duration;
        this.gameObject.transform.localPosition = Vector3.Lerp(this.from, this.to, ratio);
        this.timeDelta += Time.deltaTime * SPEED;
    }

    #endregion Methods (Private)
}
