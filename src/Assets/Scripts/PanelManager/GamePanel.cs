/*
 * Runs a paint-by-number screen. Coloring is done in raw RGBA byte buffers that are uploaded to
 * two overlay textures. InitGame replays the saved part ids into the coloring buffer and spawns a
 * number label for each uncolored part and one pooled button for each color id. SelectColor fills
 * the prompt buffer with that color's remaining parts. A release on the board raycasts into a quad
 * mesh collider, turns the hit into a pixel and paints the whole matching part. The pointer
 * handlers and Update pan with one finger and pinch-zoom with two. When every part is colored, a
 * coroutine eases the board back, plays an effect, saves and switches to the completed panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.EventSystems;

public class GamePanel : BasePanel,IPointerDownHandler, IPointerUpHandler,IDragHandler
{
    /// <summary>
    /// Board that is panned and zoomed; InitColoringBoard gives it a quad mesh and collider so taps
    /// can be mapped to texture coordinates.
    /// </summary>
    private Transform coloringBoard;
    /// <summary>
    /// Shows pixels_Coloring; rawImg_Prompt below shows pixels_Prompt. Both line-draft images get
    /// the same texture in InitGame.
    /// </summary>
    private RawImage rawImg_Coloring;
    private RawImage rawImg_Prompt;
    private RawImage rawImg_LineDraft;
    private RawImage rawImg_LineDraft1;
    private Text text_ColoringProgress;
    private Image img_ColoringProgress;
    private Transform container_btn_Color;
    private Text text_NumberOfPrompts;
    private Text text_RemaingPart;

    /// <summary>
    /// Row-major RGBA bytes, four per pixel, indexed as (y * TexWidth + x) * 4; for example pixel
    /// (3,2) on a 1024-wide texture starts at byte 8204.
    /// </summary>
    private byte[] pixels_Coloring;
    /// <summary>
    /// Gray (100,100,100,255) over the uncolored parts of the selected color and zero, transparent,
    /// everywhere else.
    /// </summary>
    private byte[] pixels_Prompt;

    private TextureInfo currentTextureInfo;
    private HistoricalObject currentHistoricalObject;
    /// <summary>
    /// Color id to the parts of that color that were uncolored when InitGame ran; parts colored
    /// later stay listed and are skipped through isColored.
    /// </summary>
    private Dictionary<int, List<Part>> dict_DigitalPart;
    /// <summary>
    /// Zero means no color is selected; DoColor and FindPart return early in that case.
    /// </summary>
    private int selectedColorId;
    private Color32 selectedColor;
    private int coloredPartCount;
    private GameObject selectedColorBtnGameObject;
    /// <summary>
    /// Uncolored parts of the selected color; SelectColor recounts it and DoColor decrements it.
    /// </summary>
    private int remainPartCount;

    private bool oneFingerDrag;
    /// <summary>
    /// Board anchoredPosition minus the pointer's canvas position at press time, so the board keeps
    /// its offset under the finger.
    /// </summary>
    private Vector2 oneFingerDragOffset;
    private bool twoFingerDrag;
    /// <summary>
    /// Offset of the board from the pinch midpoint divided by the scale at the second touch; Update
    /// multiplies it by the current scale so the same board point stays under the midpoint while
    /// zooming.
    /// </summary>
    private Vector2 twoFingerDragOffset;

    /// <summary>
    /// Scale gained per pixel of change in finger distance: spreading the fingers by 100 px adds
    /// 1.0 to the scale.
    /// </summary>
    private const float zoomSpeed = 0.01f;
    private const float scaleMax = 15f;

    public override void Awake()
    {
        base.Awake();

        coloringBoard = transform.Find("mask_ColoringBoard/ColoringBoard");

        rawImg_Coloring = coloringBoard.Find("rawImg_Coloring").GetComponent<RawImage>();
        rawImg_Prompt = coloringBoard.Find("rawImg_Prompt").GetComponent<RawImage>();
        rawImg_LineDraft = coloringBoard.Find("rawImg_LineDraft").GetComponent<RawImage>();
        rawImg_LineDraft1= coloringBoard.Find("rawImg_LineDraft1").GetComponent<RawImage>();
        text_ColoringProgress = transform.Find("img_ColoringProgressBg/text_ColoringProgress").GetComponent<Text>();
        img_ColoringProgress = transform.Find("img_ColoringProgressBg/img_ColoringProgress").GetComponent<Image>();

        transform.Find("btn_GoBack").GetComponent<Button>().onClick.AddListener(GoBack);
        transform.Find("btn_FindPart").GetComponent<Button>().onClick.AddListener(() =>
        {
            StartCoroutine(FindPart());
        });

        container_btn_Color = transform.Find("scroll_ColorBtn").GetComponent<ScrollRect>().content;
        text_NumberOfPrompts= transform.Find("btn_FindPart/img_NumberOfPromptsBg/text_NumberOfPrompts").GetComponent<Text>();
        text_RemaingPart = transform.Find("img_RemainingPartBg/text_RemaingPart").GetComponent<Text>();

        // Fixed 1024×1024 RGBA32 textures without mipmaps; LoadRawTextureData later fills them
        // straight from the byte buffers.
        rawImg_Coloring.texture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
        rawImg_Prompt.texture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);

        // Runs once per object, so the MeshFilter and MeshCollider are added only once.
        InitColoringBoard();
    }

    public override void Start()
    {
        base.Start();
        // The help panel opens only on the first visit, because the key is stored in PlayerPrefs.
        if (!PlayerPrefs.HasKey("HelpShow"))
        {
            transform.Find("panel_Help").gameObject.SetActive(true);
            PlayerPrefs.SetInt("HelpShow", 1);
        }
    }


    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        //第二根手指拖动改变比例
        if (Input.touchCount == 2 && twoFingerDrag)
        {
            // Stops one-finger panning in OnDrag so it does not fight the pinch.
            oneFingerDrag = false;
            //两个手指的触摸信息
            Touch oldTouch1 = Input.GetTouch(0);
            Touch oldTouch2 = Input.GetTouch(1);
            //求出两个手指之间的距离
            float lastDistance = (oldTouch1.position - oldTouch1.deltaPosition -
                (oldTouch2.position - oldTouch2.deltaPosition)).magnitude;
            float currDistance = (oldTouch1.position - oldTouch2.position).magnitude;
            float deltaDistance = currDistance - lastDistance;
            float newscale = deltaDistance * zoomSpeed;
            coloringBoard.localScale += new Vector3(newscale, newscale, 0);
            // Scale is kept in [1, scaleMax]; only x is tested, and both axes are reset together.
            if (coloringBoard.localScale.x < 1)
            {
                coloringBoard.localScale = Vector3.one;
            }
            if (coloringBoard.localScale.x > scaleMax)
            {
                coloringBoard.localScale = new Vector3(scaleMax, scaleMax, 1);
            }

            // 图片可拉动范围
            float _clamper = (coloringBoard as RectTransform).sizeDelta.x * (coloringBoard.transform.localScale.x - 1) / 2;
            //计算目标位置
            Vector2 _pos = new Vector2((Input.GetTouch(0).position.x + Input.GetTouch(1).position.x) / 2, (Input.GetTouch(0).position.y + Input.GetTouch(1).position.y) / 2);
            Vector2 _pos1;
            // The pinch midpoint is converted to canvas-local space, and the scaled offset is
            // added so the zoom stays anchored around the fingers.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").transform as RectTransform, _pos, Camera.main, out _pos1);
            (coloringBoard as RectTransform).anchoredPosition = new Vector2(Mathf.Clamp((_pos1 + twoFingerDragOffset * coloringBoard.localScale.x).x, -_clamper, _clamper), Mathf.Clamp((_pos1 + twoFingerDragOffset * coloringBoard.localScale.x).y, -_clamper, _clamper));
        }
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The board, buffers, labels and buttons are rebuilt on every entry from whatever
        // globalControl currently has selected.
        InitGame();
        globalControl.PlayBackgroundSound("AudioClip/audioClip_GamePanelBackground");
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void RecyclingResources()
    {
        base.RecyclingResources();

        pixels_Coloring = null;
        pixels_Prompt = null;
        // Only the texture references are cleared; the 1024 textures made in Awake are kept and
        // reused by the next InitGame.
        rawImg_LineDraft.texture = null;
        rawImg_LineDraft1.texture = null;

        // Puts the enlarged selected button back to normal size before it goes back to the pool.
        if (selectedColorBtnGameObject != null)
        {
            selectedColorBtnGameObject.transform.localScale = Vector3.one;
        }

        // Returns all pooled labels and color buttons; InitGame spawns fresh ones.
        globalControl.UnSpawnAll("GamePrefabs/text_Digital");
        globalControl.UnSpawnAll("GamePrefabs/btn_Color");
        // Undoes ParseParts from InitGame.
        currentTextureInfo.ClearParts();
        currentTextureInfo = null;
        currentHistoricalObject = null;
        dict_DigitalPart = null;
        globalControl.GameFieldManagerClear();
        Resources.UnloadUnusedAssets();
    }

    public override void GoBack()
    {
        base.GoBack();
        // Ignored while the panel is hidden or has raycasts blocked, as during the FindPart and
        // ColoringCompleted animations; base.GoBack still runs first.
        if (canvasGroup.alpha == 0 || !canvasGroup.blocksRaycasts)
        {
            return;
        }
        // Progress is saved before the panel is popped.
        Save();
        uIManager.PopPanel();
    }

    /// <summary>
    /// 初始化着色画板
    /// </summary>
    private void InitColoringBoard()
    {
        // Builds a quad over the RectTransform's local corners. GetLocalCorners returns
        // bottom-left, top-left, top-right and bottom-right, which match the UVs (0,0), (0,1),
        // (1,1) and (1,0), so a raycast's textureCoord is the normalized board position.
        Mesh mesh = coloringBoard.gameObject.AddComponent<MeshFilter>().mesh;
        mesh.Clear();

        Vector3[] vertices = new Vector3[4];
        Vector3 tempPos = coloringBoard.position;
        coloringBoard.position = Vector3.zero;
        coloringBoard.GetComponent<RectTransform>().GetLocalCorners(vertices);
        coloringBoard.position = tempPos;
        mesh.vertices = vertices;
        mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };

        // Raycast textureCoord is only filled in for mesh colliders, which is why a MeshCollider
        // is used.
        coloringBoard.gameObject.AddComponent<MeshCollider>();
    }

    /// <summary>
    /// 初始化游戏
    /// </summary>
    private void InitGame()
    {
        // Each game starts unzoomed and centered.
        coloringBoard.localScale = Vector3.one;
        (coloringBoard as RectTransform).anchoredPosition = Vector2.zero;
        selectedColorId = 0;
        // Clears the selection, so DoColor and FindPart do nothing until a button is pressed.
        selectedColor = new Color32();
        text_RemaingPart.text = "0";
        currentTextureInfo = globalControl.GetSelectedTextureInfo();
        currentTextureInfo.ParseParts();
        currentHistoricalObject = globalControl.GetSelectedHistoricalObject();
        text_NumberOfPrompts.text = currentHistoricalObject.NumberOfPrompts.ToString();
        rawImg_LineDraft.texture = globalControl.GetSelectedLineDraft();
        rawImg_LineDraft1.texture = globalControl.GetSelectedLineDraft();
        // New arrays are all zero, meaning fully transparent until something is painted.
        pixels_Coloring = new byte[currentTextureInfo.TexWidth * currentTextureInfo.TexHeight * 4];
        pixels_Prompt = new byte[currentTextureInfo.TexWidth * currentTextureInfo.TexHeight * 4];
        coloredPartCount = 0;
        // Each saved part id is matched against the parts list, painted in the part's own color,
        // marked colored and counted; the inner loop stops at the first match.
        if (currentHistoricalObject.List_HistoricalColoring.Count > 0)
        {
            foreach (var item in currentHistoricalObject.List_HistoricalColoring)
            {
                foreach (var part in currentTextureInfo.PartsList)
                {
                    if (part.PartId.Equals(item))
                    {
                        foreach (var vecPixel in part.PixelsVectors)
                        {
                            int start = (vecPixel.y * currentTextureInfo.TexWidth + vecPixel.x) * 4;
                            pixels_Coloring[start] = part.PartColor.r;
                            pixels_Coloring[start + 1] = part.PartColor.g;
                            pixels_Coloring[start + 2] = part.PartColor.b;
                            pixels_Coloring[start + 3] = part.PartColor.a;
                        }
                        part.isColored = true;
                        coloredPartCount++;
                        break;
                    }
                }
            }
            (rawImg_Coloring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
            (rawImg_Coloring.texture as Texture2D).Apply();
        }
        else
        {
            (rawImg_Coloring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
            (rawImg_Coloring.texture as Texture2D).Apply();
        }
        

        (rawImg_Prompt.texture as Texture2D).LoadRawTextureData(pixels_Prompt);
        (rawImg_Prompt.texture as Texture2D).Apply();

        // Floored percentage: 7 of 20 parts gives 35% and a fill of 0.35.
        text_ColoringProgress.text = string.Format("{0}%", Mathf.FloorToInt((float)coloredPartCount / currentTextureInfo.PartsList.Count * 100));
        img_ColoringProgress.fillAmount = (float)coloredPartCount / currentTextureInfo.PartsList.Count;
        // Only uncolored parts go in, so a color whose parts were all restored from history gets
        // no button.
        dict_DigitalPart = new Dictionary<int, List<Part>>();
        foreach (var part in currentTextureInfo.PartsList)
        {
            if (part.isColored)
            {
                continue;
            }
            // One label per uncolored part, showing its ColorId at its CenterPoint.
            GameObject go_Digital = globalControl.Spawn("GamePrefabs/text_Digital", coloringBoard.Find("container_text_Digital"));
            go_Digital.GetComponent<Text>().text = part.ColorId.ToString();
            RectTransform rectTransform = go_Digital.transform as RectTransform;
            // The label's final size is sizeDelta × MaxR/100. MaxR 20 gives 100 × 0.2 = 20 units;
            // MaxR 3 keeps 350 and gives 10.5.
            float _sizeDelta = part.MaxR > 3 ? 350 / 3.5f : 350;
            rectTransform.sizeDelta = new Vector2(_sizeDelta, _sizeDelta);
            float _scale = part.MaxR / 100f;
            rectTransform.localScale = new Vector2(_scale, _scale);
            rectTransform.anchoredPosition = new Vector2(part.CenterPoint.x, part.CenterPoint.y);
            // The first uncolored part seen for each color id creates that color's button.
            if (!dict_DigitalPart.ContainsKey(part.ColorId))
            {
                #region 生成颜色选择按钮
                GameObject colorbtn = globalControl.Spawn("GamePrefabs/btn_Color", container_btn_Color);
                // Pooled buttons may still hold a listener from an earlier game.
                colorbtn.GetComponent<Button>().onClick.RemoveAllListeners();
                colorbtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The lambda captures this iteration's part, so the button always selects that
                    // part's id and color.
                    SelectColor(part.ColorId, part.PartColor, colorbtn);
                });
                colorbtn.GetComponent<Image>().color = part.PartColor;
                colorbtn.transform.Find("text_ColorId").GetComponent<Text>().text = part.ColorId.ToString();
                #endregion
                dict_DigitalPart.Add(part.ColorId, new List<Part>());
            }
            dict_DigitalPart[part.ColorId].Add(part);

        }   
    }

    /// <summary>
    /// 选中颜色
    /// </summary>
    /// <param name="colorId"></param>
    /// <param name="color"></param>
    private void SelectColor(int colorId,Color32 color,GameObject btnColorGameObject)
    {
        selectedColorId = colorId;
        selectedColor = color;

        // Only one button is enlarged at a time: the previous one is reset first.
        if (selectedColorBtnGameObject != null)
        {
            selectedColorBtnGameObject.transform.localScale = Vector3.one;
        }
        selectedColorBtnGameObject = btnColorGameObject;
        btnColorGameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        // The prompt buffer is wiped and rebuilt from scratch for the new color.
        System.Array.Clear(pixels_Prompt, 0, pixels_Prompt.Length);
        remainPartCount = 0;
        // colorId always comes from a spawned button, so its key exists in dict_DigitalPart.
        foreach (var part in dict_DigitalPart[colorId])
        {
            if (part.isColored)
            {
                continue;
            }
            foreach (var vecPixel in part.PixelsVectors)
            {
                int start = (vecPixel.y * currentTextureInfo.TexWidth + vecPixel.x) * 4;
                pixels_Prompt[start] = 100;
                pixels_Prompt[start + 1] = 100;
                pixels_Prompt[start + 2] = 100;
                pixels_Prompt[start + 3] = 255;
            }
            remainPartCount++;
        }

        (rawImg_Prompt.texture as Texture2D).LoadRawTextureData(pixels_Prompt);
        (rawImg_Prompt.texture as Texture2D).Apply();

        text_RemaingPart.text = remainPartCount.ToString();
    }

    /// <summary>
    /// 涂色
    /// </summary>
    private void DoColor()
    {
        // Nothing is painted unless a color is selected.
        if (selectedColorId == 0 || selectedColor == default(Color))
        {
            return;
        }

        // Uses the mouse position and the main camera; the ray must hit the board's own
        // MeshCollider.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        bool isCollider = Physics.Raycast(ray, out hit);
        if (!isCollider)
        {
            return;
        }
        if (hit.collider.gameObject != coloringBoard.gameObject)
        {
            return;
        }
        // hit.textureCoord纹理坐标取出来都是小数，需要乘以纹理宽高得到像素坐标
        Vector2 vecPixel = new Vector2((int)(hit.textureCoord.x * currentTextureInfo.TexWidth), (int)(hit.textureCoord.y * currentTextureInfo.TexHeight));

        bool contains = false;
        foreach (var part in dict_DigitalPart[selectedColorId])
        {
            if (part.isColored)
            {
                continue;
            }
            // A cheap bounding-box test runs before the linear search through the part's pixel
            // list.
            if (vecPixel.x >= part.PosXMin && vecPixel.x <= part.PosXMax && vecPixel.y >= part.PosYMin && vecPixel.y <= part.PosYMax)
            {
                foreach (var vecpixel in part.PixelsVectors)
                {
                    if (vecpixel.x == vecPixel.x && vecpixel.y == vecPixel.y)
                    {
                        contains = true;
                        break;
                    }
                }
            }

            if (contains)
            {

                // The whole part is filled with the selected color, and the full buffer is then
                // uploaded.
                foreach (var vecpixel in part.PixelsVectors)
                {
                    int start = (vecpixel.y * currentTextureInfo.TexWidth + vecpixel.x) * 4;
                    pixels_Coloring[start] = selectedColor.r;
                    pixels_Coloring[start + 1] = selectedColor.g;
                    pixels_Coloring[start + 2] = selectedColor.b;
                    pixels_Coloring[start + 3] = selectedColor.a;
                }

                (rawImg_Coloring.texture as Texture2D).LoadRawTextureData(pixels_Coloring);
                (rawImg_Coloring.texture as Texture2D).Apply();
                part.isColored = true;
                coloredPartCount++;
                remainPartCount--;
                // Once the last part of this color is done, the selection is cleared and its
                // button goes back to the pool, so the color cannot be picked again.
                if (remainPartCount <= 0)
                {
                    selectedColorId = 0;
                    selectedColor = default(Color);
                    selectedColorBtnGameObject.transform.localScale = Vector3.one;
                    globalControl.UnSpawn(selectedColorBtnGameObject);
                }
                text_RemaingPart.text = remainPartCount.ToString();
                text_ColoringProgress.text = string.Format("{0}%", Mathf.FloorToInt((float)coloredPartCount / currentTextureInfo.PartsList.Count * 100));
                img_ColoringProgress.fillAmount = (float)coloredPartCount / currentTextureInfo.PartsList.Count;
                // Recording the PartId in history is what lets InitGame and Save restore this part
                // later.
                currentHistoricalObject.SetColoringProgress(text_ColoringProgress.text);
                currentHistoricalObject.List_HistoricalColoring.Add(part.PartId);
                // A single tap colors at most one part.
                break;
            }

        }
        // The fill reaches exactly 1 only when coloredPartCount equals the part count, since n/n
        // in float is exactly 1.
        if (img_ColoringProgress.fillAmount == 1)
        {
            StartCoroutine(ColoringCompleted());
        }
    }

    /// <summary>
    /// 着色完成执行的函数
    /// </summary>
    private IEnumerator ColoringCompleted()
    {
        // Input is blocked for the rest of the sequence; GoBack also checks this flag.
        canvasGroup.blocksRaycasts = false;
        yield return new WaitForEndOfFrame();

        Vector2 lastPos = (coloringBoard as RectTransform).anchoredPosition;
        // Speed is set so the move takes about 30 frames at the first frame's deltaTime.
        float posSpeed = (lastPos - Vector2.zero).magnitude / (30 * Time.deltaTime);
        Vector3 lastScale = coloringBoard.localScale;
        float scaleSpeed = (lastScale - Vector3.one).magnitude / (30 * Time.deltaTime);
        // Each step moves along the fixed direction from the start value and snaps to the target
        // once it is within one step.
        while ((coloringBoard as RectTransform).anchoredPosition != Vector2.zero || coloringBoard.localScale != Vector3.one)
        {
            if (((coloringBoard as RectTransform).anchoredPosition - Vector2.zero).magnitude <= posSpeed * Time.deltaTime)
            {
                (coloringBoard as RectTransform).anchoredPosition = Vector2.zero;
            }
            else
            {
                (coloringBoard as RectTransform).anchoredPosition += (Vector2.zero - lastPos).normalized * posSpeed * Time.deltaTime;
            }
            if ((coloringBoard.localScale - Vector3.one).magnitude <= scaleSpeed * Time.deltaTime)
            {
                coloringBoard.localScale = Vector3.one;
            }
            else
            {
                coloringBoard.localScale += (Vector3.one - lastScale).normalized * scaleSpeed * Time.deltaTime;
            }

           
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.15f);
        transform.Find("effects_Completed").gameObject.SetActive(true);
        transform.Find("effects_Completed/ effects").GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(3f);
        transform.Find("effects_Completed/ effects").GetComponent<ParticleSystem>().Stop();
        transform.Find("effects_Completed").gameObject.SetActive(false);

        Save();
        // The current objects are kept in locals across PopPanel and handed back to globalControl
        // as the selection for CompletedPanel.
        var tempTextureInfo = currentTextureInfo;
        var tempHistoricalObject = currentHistoricalObject;
        var tempLineDraftTex = rawImg_LineDraft.texture as Texture2D;
        uIManager.PopPanel();

        globalControl.SetSelectedTextureInfo(tempTextureInfo);
        globalControl.SetSelectedHistoricalObject(tempHistoricalObject);
        globalControl.SetSelectedLineDraft(tempLineDraftTex);

        uIManager.PushPanel(PanelType.CompletedPanel);

    }

    /// <summary>
    /// 保存
    /// </summary>
    private void Save()
    {
        // Nothing is written when there is no history object or nothing has been colored.
        if (currentHistoricalObject == null)
        {
            return;
        }
        if (currentHistoricalObject.List_HistoricalColoring.Count <= 0)
        {
            return;
        }
        currentHistoricalObject.UpdateStorageTime();
        // The history object is stored as LitJson JSON under TextureInfoName, together with the
        // coloring texture.
        string json = JsonMapper.ToJson(currentHistoricalObject);
        globalControl.SaveHistoricalObject(currentHistoricalObject.TextureInfoName, json);

        globalControl.SaveHistoricalColoring(currentHistoricalObject.TextureInfoName,rawImg_Coloring.texture as Texture2D);
    }

    /// <summary>
    /// 寻找Part
    /// </summary>
    /// <returns></returns>
    private IEnumerator FindPart()
    {
        // A hint needs a selected color and at least one remaining prompt.
        if (selectedColorId == 0 || selectedColor == default(Color))
        {
            yield break;
        }
        if (currentHistoricalObject.NumberOfPrompts <= 0)
        {
            yield break;
        }

        // One prompt is used up before the part is searched for.
        currentHistoricalObject.SetNumberOfPrompts(currentHistoricalObject.NumberOfPrompts - 1);
        text_NumberOfPrompts.text = currentHistoricalObject.NumberOfPrompts.ToString();
        Part targetPart = null;
        // Picks the last uncolored part of the selected color in list order.
        foreach (var part in dict_DigitalPart[selectedColorId])
        {
            if (part.isColored)
            {
                continue;
            }
            targetPart = part;

        }
        if (targetPart == null)
        {
            yield break;
        }

        canvasGroup.blocksRaycasts = false;
        // Zoom so the part's larger side fills 80% of that screen side, clamped to [1, scaleMax].
        // A part 100 wide on a 1080-wide screen gives 8.64.
        float scaleFactor = Mathf.Clamp(targetPart.PartWidth > targetPart.PartHeight ? Screen.width * 0.8f / targetPart.PartWidth : Screen.height * 0.8f / targetPart.PartHeight, 1, scaleMax);
        Vector2 lastPos = (coloringBoard as RectTransform).anchoredPosition;
        float clamper = (coloringBoard as RectTransform).sizeDelta.x * (scaleFactor - 1) / 2;
        // Moves the part's center to the board's origin. Board 1024, start (100,200), size 100×50
        // gives center offset (-362,-287), then negated and scaled.
        Vector2 tempPos = (Vector2.zero - new Vector2(targetPart.PartStartPoint.x + targetPart.PartWidth / 2 - (coloringBoard as RectTransform).sizeDelta.x / 2 , targetPart.PartStartPoint.y + targetPart.PartHeight / 2 - (coloringBoard as RectTransform).sizeDelta.y / 2 )) * scaleFactor;
        Vector2 targetPos = new Vector2(Mathf.Clamp(tempPos.x, -clamper, clamper), Mathf.Clamp(tempPos.y, -clamper, clamper));
        // Uses the same roughly 30-frame easing as ColoringCompleted, toward a clamped target.
        float posSpeed = (lastPos - targetPos).magnitude / (30 * Time.deltaTime);
        Vector3 lastScale = coloringBoard.localScale;
        Vector3 targetScale = new Vector3(scaleFactor, scaleFactor, 1);
        float scaleSpeed = (lastScale - targetScale).magnitude / (30 * Time.deltaTime);
        while ((coloringBoard as RectTransform).anchoredPosition != targetPos || coloringBoard.localScale != targetScale)
        {
            if (((coloringBoard as RectTransform).anchoredPosition - targetPos).magnitude <= posSpeed * Time.deltaTime)
            {
                (coloringBoard as RectTransform).anchoredPosition = targetPos;
            }
            else
            {
                (coloringBoard as RectTransform).anchoredPosition += (targetPos - lastPos).normalized * posSpeed * Time.deltaTime;
            }
            if ((coloringBoard.localScale - targetScale).magnitude <= scaleSpeed * Time.deltaTime)
            {
                coloringBoard.localScale = targetScale;
            }
            else
            {
                coloringBoard.localScale += (targetScale - lastScale).normalized * scaleSpeed * Time.deltaTime;
            }

            yield return new WaitForEndOfFrame();
        }
        // Input is given back after the board reaches the part.
        canvasGroup.blocksRaycasts = true;
    }

    #region 画板拖动缩放

    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses that land on other UI elements are ignored.
        if (eventData.pointerCurrentRaycast.gameObject!=coloringBoard.gameObject)
        {
            return;
        }
        //鼠标点下表示第一根手指触碰屏幕的快慢
        oneFingerDrag = true;
        Vector2 _pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").transform as RectTransform, eventData.position, Camera.main, out _pos);
        oneFingerDragOffset = (coloringBoard as RectTransform).anchoredPosition - _pos;
        //鼠标ID为1表示第二根手指触碰屏幕的快慢
        if (eventData.pointerId == 1)
        {
            twoFingerDrag = true;
            Vector2 _pos1 = new Vector2((Input.GetTouch(0).position.x + Input.GetTouch(1).position.x) / 2, (Input.GetTouch(0).position.y + Input.GetTouch(1).position.y) / 2);
            Vector2 _pos2;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").transform as RectTransform, _pos1, Camera.main, out _pos2);
            twoFingerDragOffset = ((coloringBoard as RectTransform).anchoredPosition - _pos2) / coloringBoard.localScale.x;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerCurrentRaycast.gameObject != coloringBoard.gameObject)
        {
            return;
        }
        //鼠标ID保持为-1为一根手指
        oneFingerDrag = false;
        twoFingerDrag = false;
        // Every release over the board tries to color, including the end of a drag or pinch.
        DoColor();

    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerCurrentRaycast.gameObject != coloringBoard.gameObject)
        {
            return;
        }
        //一根手指拖动
        if (!oneFingerDrag)
            return;
        Vector2 _pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("Canvas").transform as RectTransform, eventData.position, Camera.main, out _pos);
        // Uses the same clamp as in Update, so the zoomed board cannot be dragged beyond its extra
        // size.
        float _clamper = (coloringBoard as RectTransform).sizeDelta.x * (coloringBoard.transform.localScale.x - 1) / 2;
        (coloringBoard as RectTransform).anchoredPosition = new Vector2(Mathf.Clamp((oneFingerDragOffset + _pos).x, -_clamper, _clamper), Mathf.Clamp((oneFingerDragOffset + _pos).y, -_clamper, _clamper));
    }
    #endregion

    private void OnApplicationQuit()
    {
        // Also saves when the application quits.
        Save();
    }
}
