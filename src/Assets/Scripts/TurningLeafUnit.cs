/*
 * Animates a spinning leaf image that either drifts in a straight line or spirals outward around
 * its start point, then fades out and destroys itself. startLeaf sets the speeds, lifetime and
 * mode and starts it; Update then calls movement each frame, which counts lifeTime down: while
 * positive the leaf moves and spins, for one more second its alpha equals lifeTime + 1, and after
 * that it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurningLeafUnit : MonoBehaviour {

    /// <summary>
    /// 旋转速度
    /// </summary>
    private float rotateSpeed;

    /// <summary>
    /// 移动速度
    /// </summary>
    private Vector3 moveSpeed = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// 美术图象
    /// </summary>
    private Image image;

    /// <summary>
    /// 是否开始动作
    /// </summary>
    private bool isStart;

    /// <summary>
    /// 动画的时间
    /// </summary>
    private float lifeTime = 3f;

    /// <summary>
    /// 模式
    /// </summary>
    private LeafTurningType mode;

    /// <summary>
    /// 旋转圆周角度
    /// </summary>
    private float rotation;

    /// <summary>
    /// 半径
    /// </summary>
    private float radius;

    /// <summary>
    /// 起始位置
    /// </summary>
    private Vector3 startPosition;

	void Start () {
        image = GetComponent<Image>();
	}
	
	void Update () {
        if (isStart)
        {
            movement();
        }
    }

    /// <summary>
    /// 移动
    /// </summary>
    void movement()
    {
        lifeTime -= Time.deltaTime;
        if (mode == LeafTurningType.moveToRight)
        {
            if (lifeTime > 0)
            {
                transform.localPosition += (moveSpeed) * Time.deltaTime;

                Vector3 temp = transform.localRotation.eulerAngles;

                transform.localRotation = Quaternion.Euler(0, 0, temp.z + rotateSpeed * Time.deltaTime);
            }
            else if (lifeTime > -1f)
            {
                image.color = new Color(1f, 1f, 1f, lifeTime + 1f);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            rotation += 1.5f * Time.deltaTime;
            // Spiral mode: the angle grows at 1.5 radians per second and the radius by the length
            // of moveSpeed per second, and the leaf is placed at that angle and radius around
            // startPosition.
            radius += moveSpeed.magnitude * Time.deltaTime;

            if (lifeTime > 0)
            {
                transform.localPosition = startPosition + new Vector3(radius * Mathf.Cos(rotation), radius * Mathf.Sin(rotation), 0);
                Vector3 temp = transform.localRotation.eulerAngles;

                transform.localRotation = Quaternion.Euler(0, 0, temp.z + rotateSpeed * Time.deltaTime);
            }
            else if (lifeTime > -1f)
            {
                image.color = new Color(1f, 1f, 1f, lifeTime + 1f);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// 初始化树叶运动
    /// </summary>
    public void startLeaf(float rotateSpeed1, Vector3 moveSpeed1, float lifeTime1, LeafTurningType leafTurningType = LeafTurningType.moveToRight)
    {
        rotateSpeed = rotateSpeed1;
        moveSpeed = moveSpeed1;
        lifeTime = lifeTime1;
        isStart = true;
        mode = leafTurningType;
        startPosition = transform.localPosition;
        // Near the origin the angle is set to 0 instead of being derived from a very small
        // position vector.
        if (transform.localPosition.magnitude < 2)
        {
            rotation = 0;
            return;
        }

        // Starting angle is the position's polar angle: acos of x over distance gives 0 to 180
        // degrees and a negative y flips the sign, e.g. (0, -10) gives -π/2.
        rotation = Mathf.Acos(transform.localPosition.x / transform.localPosition.magnitude) * (transform.localPosition.y < 0 ? -1 : 1);
    }
}
