/*
 * A ScrollRect used as a nested pair: a parent scrolls along one axis and its children along the
 * other. At drag start a child compares the pointer delta on each axis and either handles the drag
 * itself or forwards begin, drag and end to the parent. For the All panel, the parent snaps by
 * pages: a swipe of at least a fifth of a page moves one page, LateUpdate eases toward that page,
 * and a separate button ScrollRect is kept in step. Each frame the injected callbacks run with the
 * panel value unless the parent is dragging or sliding. SetAsParent or SetAsChildren, the
 * callbacks and SetBtn_Scroll are expected before the first LateUpdate.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VHScrollRect : ScrollRect
{
    private SelectionPanelEnum panelEnum;

    /// <summary>
    /// False by default, so an instance that never gets SetAsParent acts as a child and calls the
    /// children callback each frame.
    /// </summary>
    private bool isParent = false; 

    private Action<SelectionPanelEnum> scroll_AlbumParentDragEvent;

    /// <summary>
    /// True between the parent's begin and end drag; it suppresses the parent callback.
    /// </summary>
    private bool isDrag = false;

    /// <summary>
    /// True while easing toward CurrentPage.
    /// </summary>
    private bool isSlide = false;

    /// <summary>
    /// Position at drag start, used to measure the swipe.
    /// </summary>
    private float lastHorizontalNormalizedPosition;

    public int CurrentPage { get; private set; }

    /// <summary>
    /// Row of page buttons; button i matches content child i.
    /// </summary>
    private ScrollRect btnScroll;

    private bool isHorizontal;

    private VHScrollRect scroll_Parent;
    private Action<SelectionPanelEnum> scroll_AlbumChildrenDragEvent;
    /// <summary>
    /// Decided at drag start and kept for the whole gesture.
    /// </summary>
    private bool isSelf;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if(isParent)
        {
            switch (panelEnum)
            {
                case SelectionPanelEnum.Main:
                    if (!isDrag)
                    {
                        scroll_AlbumParentDragEvent(panelEnum);
                    }
                    break;
                case SelectionPanelEnum.All:
                    if (isSlide)
                    {
                        // Page as a normalized position: with 5 pages, page 2 gives 2/4 = 0.5.
                        float positionX = CurrentPage * 1.0f / Mathf.Max(content.childCount - 1, 1);
                        // Moves 10% of the remaining distance each frame, so the easing speed
                        // depends on frame rate.
                        horizontalNormalizedPosition = Mathf.Lerp(horizontalNormalizedPosition, positionX, 0.1f);
                        // Snaps once within a tenth of a page: with 5 pages that is 0.25 / 10 =
                        // 0.025.
                        if (Mathf.Abs(horizontalNormalizedPosition - positionX) < 1.0f / (content.childCount - 1) / 10.0f)
                        {
                            horizontalNormalizedPosition = positionX;
                            isSlide = false;
                        }
                        btnScroll.horizontalNormalizedPosition = horizontalNormalizedPosition;
                    }
                    else if (!isDrag)
                    {
                        scroll_AlbumParentDragEvent(panelEnum);
                    }
                    break;
                default:
                    break;
            } 
        }
        else
        {
            // Children call their callback every frame, dragging or not.
            scroll_AlbumChildrenDragEvent(panelEnum);
        }
    }

    public void SetAsParent(SelectionPanelEnum panelEnum, bool isHorizontal)
    {
        isParent = true;
        this.panelEnum = panelEnum;
        this.isHorizontal = isHorizontal;
        horizontal = isHorizontal;
        vertical = !isHorizontal;
    }

    public void InjectScroll_ParentDragEvent(Action<SelectionPanelEnum> action)
    {
        scroll_AlbumParentDragEvent = action;
    }

    public void SlideToPage(VHScrollRect children, bool slide = true)
    {
        for (int i = 0; i < content.childCount; i++)
        {
            // Finds the page whose component matches; if none matches, CurrentPage stays as it
            // was.
            if (content.GetChild(i).GetComponent<VHScrollRect>().Equals(children))
            {
                CurrentPage = i;
                break;
            }
        }

        if (slide)
        {
            isSlide = true;
        }
        else
        {
            float positionX = CurrentPage * 1.0f / Mathf.Max(content.childCount - 1, 1);
            horizontalNormalizedPosition = positionX;
            btnScroll.horizontalNormalizedPosition = horizontalNormalizedPosition;
            isSlide = false;
            // An immediate jump also invokes the page button's click.
            btnScroll.content.GetChild(CurrentPage).GetComponent<Button>().onClick.Invoke();
        }
    }

    public void SetBtn_Scroll(ScrollRect scrollRect)
    {
        btnScroll = scrollRect;
    }

    public void SetAsChildren(SelectionPanelEnum panelEnum,VHScrollRect scroll_Parent)
    {
        isParent = false;
        this.panelEnum = panelEnum;
        this.scroll_Parent = scroll_Parent;
        // The child's axis is opposite to the parent's, so the parent must be set up first.
        isHorizontal = !scroll_Parent.isHorizontal;
        horizontal = isHorizontal;
        vertical = !isHorizontal;
    }

    public void InjectScroll_ChildrenDragEvent(Action<SelectionPanelEnum> action)
    {
        scroll_AlbumChildrenDragEvent = action;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (isParent)
        {
            base.OnBeginDrag(eventData);
            if (panelEnum == SelectionPanelEnum.All)
            {
                // Grabbing the parent stops any slide in progress.
                isSlide = false;
                lastHorizontalNormalizedPosition = horizontalNormalizedPosition;
            }
            isDrag = true;
        }
        else
        {
            // For example, a horizontal child receiving a delta of (3, 10) finds the vertical axis
            // dominant and forwards the drag to the parent.
            isSelf = isHorizontal ? Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y) : Mathf.Abs(eventData.delta.x) < Mathf.Abs(eventData.delta.y);
            if (isSelf)
            {
                base.OnBeginDrag(eventData);
            }
            else
            {
                scroll_Parent.OnBeginDrag(eventData);
            }
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (isParent)
        {
            base.OnDrag(eventData);
        }
        else
        {
            if (isSelf)
            {
                base.OnDrag(eventData);
            }
            else
            {
                scroll_Parent.OnDrag(eventData);
            }
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (isParent)
        {
            base.OnEndDrag(eventData);
            if (panelEnum == SelectionPanelEnum.All)
            {
                float positionDelta = horizontalNormalizedPosition - lastHorizontalNormalizedPosition;
                // With 5 pages, the threshold is 0.25 / 5 = 0.05; a shorter swipe keeps the
                // current page.
                if (positionDelta > 0 && Mathf.Abs(positionDelta) >= 1.0f / (content.childCount - 1) / 5.0f)
                {
                    // Clamped so the page stays between 0 and the last child.
                    CurrentPage = Mathf.Min(CurrentPage + 1, content.childCount - 1);
                }
                else if (positionDelta < 0 && Mathf.Abs(positionDelta) >= 1.0f / (content.childCount - 1) / 5.0f)
                {
                    CurrentPage = Mathf.Max(CurrentPage - 1, 0);
                }
                // The button for the resulting page is clicked even when the page is unchanged.
                btnScroll.content.GetChild(CurrentPage).GetComponent<Button>().onClick.Invoke();
            }
            // Re-enables the per-frame parent callback.
            isDrag = false;
        }
        else
        {
            if (isSelf)
            {
                base.OnEndDrag(eventData);
            }
            else
            {
                scroll_Parent.OnEndDrag(eventData);
            }
        }
    }
}
