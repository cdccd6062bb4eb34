/*
 * Lets a single touch paint thick strokes onto a CPU-side texture shown through a UITexture, and
 * reports a simplified polyline for each stroke. CaptureTouches records screen positions each
 * frame, and DrawPixel turns the previous and current positions into a segment. DrawLine maps that
 * segment into pixel offsets from the image center, and Bresenham_Line stamps a square brush along
 * it. Segment end points gather in points, which DrawLineHandle simplifies and hands to the static
 * handler. Init, called from Start or Reset, must run before drawing because it creates the canvas
 * and the scale ratios.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class PixelPainter : MonoBehaviour {

    /// <summary>
    /// Half-width of the square brush in texture pixels: each stamp covers (2 * PencilSize + 1)
    /// pixels per side, so 3 gives 7x7.
    /// </summary>
    [Range(1, 20)]
    public int PencilSize = 3;
    public bool isActive = false;
    public Color BG_Color = new Color(1, 1, 1);
    public Color Pen_Color = new Color(1, 0, 0);

    public int image_width = 512;
    public int image_height = 512;

    /// <summary>
    /// Static, so every PixelPainter shares the one handler set by the most recent
    /// SetDebugLineHandler caller.
    /// </summary>
    private static DrawLineHandler drawLineHandle;

    // -*- Auto Stroke
    public int YuZhi = 10;
    // MaxPointsCount <= 0 : → MaxPointsCount = point num at stroke gathered method
    public int MaxPointsCount = 100; 

    private Vector3 lastTouch = Vector3.zero;
    private Vector3 lastPoint = Vector3.zero;
    private UITexture tex;
    private Texture2D renderTex;
    private Material renderMat;

    private int paint_num = 0;
    private bool isDrawing = false;
    private bool isLastPointValid = false;

    /// <summary>
    /// Texture pixels per UITexture local unit, set in Init; for example, a 512-pixel image on a
    /// widget 256 units wide gives 2.
    /// </summary>
    private float w_ratio, h_ratio;

    /// <summary>
    /// End points of drawn segments, as pixel offsets from the image center, waiting to be
    /// simplified and reported.
    /// </summary>
    private List<Vector3> points;

    #region Public Methods

    // 开始绘制
    public void BeginPaint() {
        isActive = true;
    }

    //停止绘制
    public void StopPaint() {
        isActive = false;
    }

    /// <summary>
    /// Zeroes the stroke count, then Init refills the canvas with BG_Color and forgets the current
    /// stroke.
    /// </summary>
    public void Reset() {
        paint_num = 0;
        Init();
    }

    /// <summary>
    /// Number of strokes completed by a touch ending or being cancelled.
    /// </summary>
    public int PaintNum {
        get {
            return paint_num;
        }
    }

    //保存图片
    public void Save(string filename) {
        SaveTexture(filename);
    }

    /// <summary>
    /// Takes pixel offsets from the image center, not screen positions, and skips the border checks
    /// that touch input goes through; the end point is still added to points.
    /// </summary>
    public void DrawLine(int x1, int y1, int x2, int y2) {
        DrawLine2(x1, y1, x2, y2);
    }

    public void SetDrawLineHandler(DrawLineHandler handler) {
        drawLineHandle = handler;
    }

    #endregion

    void Awake() {
        if (tex == null) {
            tex = this.gameObject.GetComponent<UITexture>();
            if (tex == null) {
                UnityEngine.Debug.LogWarning("gameobject not attach to UITexture");
            }
        }
    }

    // Use this for initialization
    void Start() {
        Init();

    }

    /// <summary>
    /// Creates the texture and material only on the first call; later calls reuse them and just
    /// clear state and repaint the background.
    /// </summary>
    void Init() {
        lastTouch = Vector3.zero;
        lastPoint = Vector3.zero;
        isDrawing = false;
        isLastPointValid = false;

        if (points == null) {
            points = new List<Vector3>();
        } else {
            //设置为空
            points.Clear();
        }

        // 实例化画布
        if (renderTex == null) {
            renderTex = new Texture2D(image_width, image_height);
        }

        // 实例化纹理
        if (renderMat == null) {
            Shader shader = Shader.Find("Raltafen/Particles/Additive Tint TwoSide Brighter Simple");
            if (shader) {
                renderMat = new Material(shader);
                if (renderMat) {
                    // HideAndDontSave keeps the runtime material out of the hierarchy and out of
                    // saved scenes.
                    renderMat.hideFlags = HideFlags.HideAndDontSave;
                    renderMat.shader.hideFlags = HideFlags.HideAndDontSave;
                }
            } else {
                UnityEngine.Debug.LogWarning("not found shader : Raltafen/Particles/Additive Tint TwoSide Brighter Simple");
            }
        }

        tex.material = renderMat;
        tex.mainTexture = renderTex;

        float tex_localsize_x, tex_localsize_y;
        tex_localsize_x = tex.localSize.x;
        tex_localsize_y = tex.localSize.y;
        // 计算比例尺
        w_ratio = (image_width) / (tex_localsize_x);
        h_ratio = (image_height) / (tex_localsize_y);
        // 绘制到 renderTex 上
        for (int x = 0; x < image_width; x++) {
            for (int y = 0; y < image_height; y++) {
                renderTex.SetPixel(x, y, BG_Color);
            }
        }
        // SetPixel only edits the CPU copy; Apply uploads it so the filled background is shown.
        renderTex.Apply();
    }

    void Update() {
        CaptureTouches();
        // Runs every frame while the finger is down, even if it has not moved, so a still finger
        // redraws the same spot and appends its point again.
        if (isDrawing && isActive) {
            DrawPixel();
        }
    }

    void DrawPixel() {
        if (PencilSize < 1) {
            UnityEngine.Debug.LogWarning("wrong pencil size, only upon 1 worked.");
            return;
        }

        // isLastPointValid is false only after Init, so just the first stroke opens with a single
        // dot. CaptureTouches sets lastPoint to each later stroke's start position, so those
        // strokes open with a segment from that start.
        if (!isLastPointValid) {
            DrawLine(lastTouch, lastTouch);
        } else {
            DrawLine(lastPoint, lastTouch);
        }
        lastPoint = lastTouch;
        isLastPointValid = true;
    }

    // 把 screen 坐标转换成camera 世界坐标，然后把camera世界坐标转换成 tex 中的 local 坐标
    void DrawLine(Vector3 beginPoint, Vector3 endPoint) {
        // A screen point's z is a distance from the camera; placing it just past the near clip
        // plane makes ScreenToWorldPoint return a point on the visible view plane.
        float offset_z = UICamera.currentCamera.nearClipPlane + 0.00001f;
        beginPoint.z = offset_z;
        endPoint.z = offset_z;

        Vector3 beginLocalPos = GetLocalPosFromUICamera(beginPoint);
        Vector3 endLocalPos = GetLocalPosFromUICamera(endPoint);

        //首个点必须在范围内
        if (!IsInPosBoarderByPencilSize(beginLocalPos)) {
            return;
        }
        //超出范围的二个点进行矫正
        CorrectPosBoarderByPencilSize(ref endLocalPos);

        // 将local坐标换成 纹理坐标 进行绘制
        int x1 = (int)((beginLocalPos.x) * w_ratio);
        int y1 = (int)((beginLocalPos.y) * h_ratio);

        int x2 = (int)((endLocalPos.x) * w_ratio);
        int y2 = (int)((endLocalPos.y) * h_ratio);

        Bresenham_Line(x1, y1, x2, y2);
        renderTex.Apply();
    }

    void DrawLine2(int x1, int y1, int x2, int y2) {
        Bresenham_Line(x1, y1, x2, y2);
        renderTex.Apply();
    }

    void SwapInt(ref int x, ref int y) {
        int tmp = y;
        y = x;
        x = tmp;
    }

    //绘制当前点处笔尖对应的矩形区域
    void SetDevicePixel(int x, int y) {
        // Offsets are relative to the image center, so (0, 0) stamps around pixel (256, 256) on a
        // 512x512 canvas.
        int center_x = image_width / 2, center_y = image_height / 2;
        for (int i = -PencilSize; i <= PencilSize; i++) { //循环法画矩形
            for (int j = -PencilSize; j <= PencilSize; j++) {
                renderTex.SetPixel(center_x + x + i, center_y + y + j, Pen_Color);
            }
        }
    }

    //绘制线段（主要用到了Bresenham算法）
    void Bresenham_Line(int x1, int y1, int x2, int y2) {

        // Only the end point is stored, and it is stored before any swap below. Once
        // MaxPointsCount points have gathered, the stroke is flushed to the handler before this
        // segment is drawn.
        points.Add(new Vector3(x2, y2));
        if (MaxPointsCount > 0 && points.Count >= MaxPointsCount) {
            DrawLineHandle();
        }

        //Bresenham算法绘制直线
        int x, y, dx, dy;
        // A steep line is drawn with x and y swapped, so the loop always steps one unit per pixel
        // along the longer axis.
        int steep = Mathf.Abs(y2 - y1) > Mathf.Abs(x2 - x1) ? 1 : 0; //斜率绝对值是否大于1,1为大于

        if (steep == 1) { //斜率绝对值大于1
            SwapInt(ref x1, ref y1); //交换各点的x、y坐标
            SwapInt(ref x2, ref y2);
        }

        // Ordering the points by x lets the loop run only forward; ystep handles lines going down.
        if (x1 > x2) { //把点（x1, y1）放在点（x2, y2）的左边
            SwapInt(ref x1, ref x2);
            SwapInt(ref y1, ref y2);
        }

        dx = Mathf.Abs(x2 - x1);
        dy = Mathf.Abs(y2 - y1);
        // del is the scaled error term. For (0,0) to (2,5): steep, so it becomes (0,0) to (5,2),
        // dx 5, dy 2, del -1, delx 4, dely -6. That stamps (0,0), (0,1), (1,2), (1,3), (2,4),
        // (2,5) once swapped back.
        int del = 2 * dy - dx;
        int delx = dy * 2;
        int dely = 2 * (dy - dx);
        x = x1;
        y = y1;
        int ystep = y1 < y2 ? 1 : -1; //y2<=y1 时为-1,y2>y1时为1

        while (x <= x2) {
            if (steep == 1) { //斜率绝对值大于1，坐标换回
                SetDevicePixel(y, x); //绘制当前点处笔尖对应的矩形区域
            } else {
                SetDevicePixel(x, y); //绘制当前点处笔尖对应的矩形区域
            }
            ++x;
            // A negative error keeps the same row; otherwise the line has drifted half a pixel, so
            // y steps and the error is pulled back by dely.
            if (del < 0) {
                del = del + delx;
            } else {
                del = del + dely;
                y = y + ystep;
            }
        }
    }

    // 修正范围
    void CorrectPosBoarderByPencilSize(ref Vector3 pos) {
        // 大纹理越界检测时，必须考虑到笔尖在边界外的情况
        float limitX = (image_width * 0.5f - PencilSize) / w_ratio;
        float limitY = (image_height * 0.5f - PencilSize) / h_ratio;
        pos.x = (pos.x < limitX) ? pos.x : limitX;
        pos.x = (pos.x > -limitX) ? pos.x : -limitX;
        pos.y = (pos.y < limitY) ? pos.y : limitY;
        pos.y = (pos.y > -limitY) ? pos.y : -limitY;
    }

    //判断是否在范围内
    bool IsInPosBoarderByPencilSize(Vector3 pos) {
        float limitX = (image_width * 0.5f - PencilSize) / w_ratio;
        float limitY = (image_height * 0.5f - PencilSize) / h_ratio;
        // The bounds are strict, so a point exactly on the limit counts as outside.
        if (pos.x < limitX && pos.x > -limitX && pos.y < limitY && pos.y > -limitY) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取在uicamera空间的local position
    /// </summary>
    /// <param name="point">屏幕浮点坐标（例如input里touch获取到的）</param>
    /// <returns></returns>
    Vector3 GetLocalPosFromUICamera(Vector3 point) {
        // Both the touch's world point and the texture's world position are moved into
        // camera-local space. Their difference is the touch offset from the texture's position,
        // which w_ratio and h_ratio turn into pixels.
        Matrix4x4 matrix = UICamera.currentCamera.transform.worldToLocalMatrix;
        Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(point);
        Vector3 local_pt = matrix * worldPos;
        Vector3 camera_local_pos = matrix * tex.transform.position;
        local_pt -= camera_local_pos;
        return local_pt;
    }

    void CaptureTouches() {
        // Only single-touch input is read; for any other touch count this does nothing.
        if (Input.touchCount == 1) {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) {
                Vector3 point = touch.position;
                // point在屏幕坐标空间的z值相对于世界坐标空间来说并无意义， 原点的z值为0， 只与近裁剪面，远裁剪面，视角（透视相机）有关。
                // 所以计算local坐标时，需要矫正z值
                float offset_z = UICamera.currentCamera.nearClipPlane + 0.00001f;
                point.z = offset_z;

                //超过范围不准触发
                Vector3 touchLocalPos = GetLocalPosFromUICamera(point);
                // Positions outside the brush-safe area are ignored, so lastTouch keeps the last
                // inside position and a stroke can begin only inside.
                if (IsInPosBoarderByPencilSize(touchLocalPos)) {
                    //move
                    if (!isDrawing) {
                        isDrawing = true;
                        lastPoint = (Vector3)touch.position;
                    }
                    lastTouch = (Vector3)touch.position;
                }
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                if (isDrawing) {
                    isDrawing = false;
                    // The stroke's remaining points are flushed here, so the handler gets each
                    // stroke's tail even below MaxPointsCount.
                    paint_num++;
                    DrawLineHandle();
                }
            }
        }
    }

    void DrawLineHandle() {
        if (drawLineHandle != null) {
            // points is cleared even without a handler, so points never build up across strokes.
            List<Vector3> result = new List<Vector3>();
            DouglasPeucker(points, result);
            drawLineHandle(result);
        }
        //设置为空
        points.Clear();
    }

    // 保存图片
    void SaveTexture(string filename) {
        byte[] bytes = renderTex.EncodeToPNG();
        try {
            // FileMode.Create overwrites an existing file. Any failure, such as a bad path, is
            // logged as a warning instead of thrown.
            using (FileStream file = File.Open(filename, FileMode.Create, FileAccess.Write)) {
                file.Write(bytes, 0, bytes.Length);
                file.Close();
            }
        } catch (Exception e) {
            UnityEngine.Debug.LogWarning(e.Message);
        }
    }

    //道格拉斯－普克算法
    private void DouglasPeucker(List<Vector3> pointLoc, List<Vector3> result) {
        // Two or fewer points need no simplifying and are copied as they are.
        if (pointLoc.Count <= 2) {
            for (int ii = 0; ii < pointLoc.Count; ii++) {
                result.Add(pointLoc[ii]);
            }
            return;
        }

        int max = pointLoc.Count;
        // Iterative split with a queue. pendingSegments holds index pairs still to test, curLine
        // is the one being tested, lastQueued is the last one queued and lastKept is the last
        // accepted.
        int lastKept = -1, lastQueued = 0;
        int segStart = 0;//记录当前处理的线段起点
        int segEnd = max - 1;//记录当前处理的线段终点

        // Sized n(n-1)/2, one entry for each possible pair of point indices.
        int[,] pendingSegments = new int[max * (max - 1) / 2, 2];
        pendingSegments[0, 0] = 0;
        pendingSegments[0, 1] = max - 1;
        int[,] keptSegments = new int[max * (max - 1) / 2, 2];
        int curLine = 0; //记录已处理线段总数

        double LongestDistan = 0;
        double distan = 0;
        int distanPoint = 0;

        while (true) {
            // Coordinates are truncated to int before the line is built, so distances are measured
            // on whole-pixel positions.
            double[] tempLine = lineFunction((int)pointLoc[segStart].x, (int)pointLoc[segStart].y, (int)pointLoc[segEnd].x, (int)pointLoc[segEnd].y);

            for (int ii = segStart; ii <= segEnd; ii++) {
                if (ii < 0 || ii >= pointLoc.Count) {
                    continue;
                }

                distan = pointToLine(tempLine[0], tempLine[1], tempLine[2], (int)pointLoc[ii].x, (int)pointLoc[ii].y);
                if (distan > LongestDistan) {
                    LongestDistan = distan;
                    distanPoint = ii;
                }
            }

            // Points (0,0), (5,8), (10,0) against the line y = 0 give a farthest distance of 8.
            // With YuZhi 10 the segment is kept; with 5 it splits at index 1 into (0,1) and (1,2).
            if (LongestDistan >= YuZhi) {//没满足阈值
                lastQueued++;
                pendingSegments[lastQueued, 0] = segStart;
                pendingSegments[lastQueued, 1] = distanPoint;

                lastQueued++;
                pendingSegments[lastQueued, 0] = distanPoint;
                pendingSegments[lastQueued, 1] = segEnd;

                LongestDistan = 0;

                curLine++;
                segStart = pendingSegments[curLine, 0];
                segEnd = pendingSegments[curLine, 1];
            }
            else {// 满足阈值
                lastKept++;
                keptSegments[lastKept, 0] = segStart;
                keptSegments[lastKept, 1] = segEnd;
                // The loop ends when the segment just accepted is the last one queued, so every
                // queued segment has been tested.
                if (curLine == lastQueued) {
                    break;
                }
                LongestDistan = 0;
                curLine++;
                segStart = pendingSegments[curLine, 0];
                segEnd = pendingSegments[curLine, 1];
            }
        }
        //整理满足阈值的点
        // The kept segments were found breadth-first; they are emitted in stroke order, by start.
        int[] starts = new int[lastKept + 1], order = new int[lastKept + 1];
        for (int k = 0; k <= lastKept; k++) {
            starts[k] = keptSegments[k, 0];
            order[k] = k;
        }
        // Array.Sort reorders order by the matching starts, so the kept segments come out in
        // stroke order.
        Array.Sort(starts, order);
        // Each kept segment adds both end points, so a shared split point appears twice; the
        // 5-threshold example above yields (0,0), (5,8), (5,8), (10,0).
        foreach (int ii in order) {
            int iC = keptSegments[ii, 0];
            if (iC >= 0 && iC < pointLoc.Count) {
                result.Add(pointLoc[iC]);
            }
            iC = keptSegments[ii, 1];
            if (iC >= 0 && iC < pointLoc.Count) {
                result.Add(pointLoc[iC]);
            }
        }
    }

    /// <summary>
    /// Returns A, B, C of Ax + By + C = 0. A vertical line becomes x - x1 = 0; otherwise A is the
    /// slope, B is -1 and C is the y-intercept.
    /// </summary>
    private static double[] lineFunction(int x1, int y1, int x2, int y2) {
        double[] factors = new double[3];
        if (x1 == x2) {
            factors[0] = 1;
            factors[1] = 0;
            factors[2] = -(Convert.ToDouble(x1));
        }
        else {
            factors[0] = (Convert.ToDouble(y1) - Convert.ToDouble(y2)) / (Convert.ToDouble(x1) - Convert.ToDouble(x2));
            factors[1] = -1;
            factors[2] = Convert.ToDouble(y1) - factors[0] * Convert.ToDouble(x1);
        }
        return factors;
    }

    /// <summary>
    /// Perpendicular distance |Ax + By + C| / sqrt(A² + B²) to the infinite line, not the segment,
    /// so points beyond an end are still measured against the extended line.
    /// </summary>
    private static double pointToLine(double A, double B, double C, int x, int y) {
        double distance = 0;
        distance = A * Convert.ToDouble(x) + B * Convert.ToDouble(y) + C;
        distance = Math.Abs(distance);
        distance /= Math.Pow(A * A + B * B, 0.5);
        return distance;
    }

    /*****************  自动描边 end  *****************/
    public delegate void DrawLineHandler(List<Vector3> result);
}
