/*
 * Shows a horizontal row of cell objects under contentHolder, spaced cellWidth apart, and lets the
 * user swipe or step between them. While a drag is active each Update moves the content with the
 * pointer. When no drag is active, Update derives currentElement from the content's x position and
 * eases the content toward targetPosition. MoveNext and MovePrevious only set that target, while
 * the Instant variants and SwitchToElementInstant set position and target together.
 * ViewCurrentCell and PutViewedCellBack work as a pair: the first lifts the current cell into
 * replacedCellHolder and leaves a placeholder in its slot, and the second puts it back.
 */
using System;
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Util;
using UniRx;
using UnityEngine;
using TelsaFen.MeldaVel.Client.Scenes.Arena;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities.Views
{
    public class ViewPagerBehaviour : MonoBehaviour
    {
        [SerializeField] private Camera innerCamera;

        [SerializeField] private Transform contentHolder;

        [SerializeField] private Transform replacedCellHolder;

        [SerializeField] private float minMouseDelta = 0.5f;
 
        [SerializeField] private float cellWidth = 1f;
 
        [SerializeField] private float lerpSpeed = 1f;
 
        [SerializeField] private int cellsCount = 8;

        [SerializeField] private List<GameObject> cells = new List<GameObject>();

        /// <summary>
        /// Serialized cells keyed by their list index as it was in Awake, so Sort can still find
        /// each original cell after PlaceAt has overwritten slots in cells.
        /// </summary>
        private Dictionary<int, GameObject> cellsById = new Dictionary<int, GameObject>();
        /// <summary>
        /// Index of the cell lifted by ViewCurrentCell; -1 until the first lift.
        /// </summary>
        private int replacedElement = -1;

        private int currentElement;

        /// <summary>
        /// Value last published by Update. Comparing against it means subscribers hear only about
        /// changes; because both start at 0, the initial cell 0 is not published.
        /// </summary>
        private int lastCurrentElement;

        /// <summary>
        /// Local position the content eases toward while not dragging; it starts at the origin,
        /// which centres cell 0 until a move sets a new target.
        /// </summary>
        private Vector3 targetPosition = Vector3.zero;
 
        private Vector3 mouseDownPosition = Vector3.zero;
 
        private Vector3 lastMousePosition = Vector3.zero;

        private GameObject replacementObject;

        private GameObject replacedCell;

        /// <summary>
        /// Offset between the content's x and the pointer's local x at mouse down, so the grabbed
        /// point stays under the pointer during the drag.
        /// </summary>
        private float startContentposition;

        private bool isDrag;
 
        /// <summary>
        /// Horizontal screen distance of the last release; it is zeroed when too short to count as
        /// a swipe or when the content is past either end.
        /// </summary>
        private float startEndDelta;
        
        /// <summary>
        /// Emits the new currentElement from Update; exposed read-only through OnChangeReceiver.
        /// </summary>
        private ISubject<int> onChageSubject = new Subject<int>();

        private void Awake()
        {
            for (int index = 0; index < cells.Count; ++index) 
            {
                cellsById[index] = cells[index];
            }
        }

        /// <summary>
        /// Reparents the object under contentHolder at x = cellWidth * index, so index 3 with
        /// cellWidth 2 lands at x 6. An object with CharacterPrefabBehaviour takes its height and
        /// uniform scale from that component and has its pager state reset. Any other object sits
        /// at y 0 with scale 1. index must already exist in cells, because the slot is overwritten
        /// rather than added.
        /// </summary>
        public void PlaceAt(GameObject placedObject, int index)
        {
            var viewPagerComponent = placedObject.GetComponent<CharacterPrefabBehaviour>();
            float verticalPosition = 0.0f;
            float ViewpagerScale = 1.0f;

			if(null != viewPagerComponent)
			{
	            verticalPosition = viewPagerComponent.ViewpagerVerticalPosition;
	            ViewpagerScale = viewPagerComponent.ViewpagerScale;
	            viewPagerComponent.InitViewPagerState();
			}

			placedObject.transform.SetParent(contentHolder);
            placedObject.transform.localPosition = new Vector3(cellWidth * index, verticalPosition, 0f);
            placedObject.transform.localScale = new Vector3(ViewpagerScale, ViewpagerScale, ViewpagerScale);

			cells[index] = placedObject;
        }

        /// <summary>
        /// Returns the result of GameObjects.IsEmptyUnsafe for the object in the slot, and false
        /// when the slot holds null.
        /// </summary>
        public bool IsEmptyAt(int index) {
            var placedObject = cells[index];

            return placedObject != null && GameObjects.IsEmptyUnsafe(placedObject);
        }

        /// <summary>
        /// Moves the current cell under replacedCellHolder, keeping only its height and resetting
        /// its scale and rotation. An empty placeholder takes the cell's old local position and
        /// rotation under contentHolder. Nothing happens when no holder is set or currentElement is
        /// outside cells.
        /// </summary>
        public void ViewCurrentCell() {
            if (null != replacedCellHolder
                 && !ReferenceEquals (null, cells) 
                 && cells.Count > currentElement && currentElement > -1)
            {
                replacedElement = currentElement;
                replacedCell = cells[replacedElement];
                replacementObject = new GameObject("__mf_replaced_cell");

                Vector3 currentLocalPosition = replacedCell.transform.localPosition;
                Vector3 currentLocalAngels = replacedCell.transform.localEulerAngles;

                replacedCell.transform.SetParent(replacedCellHolder);
                replacedCell.transform.localPosition = Vector3.zero + new Vector3(0f, currentLocalPosition.y, 0f);
                replacedCell.transform.localScale = Vector3.one;
                replacedCell.transform.localEulerAngles = Vector3.zero;

                // SetParent appends the placeholder as the last child of contentHolder;
                // PutViewedCellBack later gives the restored cell the placeholder's sibling index.
                replacementObject.transform.SetParent(contentHolder);
                replacementObject.transform.localPosition = currentLocalPosition;
                replacementObject.transform.localEulerAngles = currentLocalAngels;
            }
        }

        /// <summary>
        /// Reverses ViewCurrentCell: the cell returns under contentHolder with the placeholder's
        /// position, rotation, scale and sibling index, and then the placeholder is destroyed. It
        /// needs both objects from an earlier ViewCurrentCell, and that sibling index must be below
        /// cells.Count; otherwise nothing changes.
        /// </summary>
        public void PutViewedCellBack() {
            if (null != replacedCell
                && null != replacementObject) 
            {
                int index = replacementObject.transform.GetSiblingIndex();
                if(!ReferenceEquals (null, cells) 
                    && cells.Count > index && index > -1) 
                {
                    Vector3 currentLocalPosition = replacementObject.transform.localPosition;
                    Vector3 currentLocalAngels = replacementObject.transform.localEulerAngles;
                    Vector3 currentLocalScale = replacementObject.transform.localScale;
                    
                    // Destroy is deferred to the end of the frame. Moving the placeholder out
                    // first keeps it from occupying a child slot of contentHolder when the cell's
                    // sibling index is set.
                    replacementObject.transform.SetParent(gameObject.transform);

                    replacedCell.transform.SetParent(contentHolder);
                    replacedCell.transform.localPosition = currentLocalPosition;
                    replacedCell.transform.SetSiblingIndex(index);
                    replacedCell.transform.localScale = currentLocalScale;
                    replacedCell.transform.localEulerAngles = currentLocalAngels;

                    Destroy(replacementObject);
                    // Clearing the cell makes a repeated call do nothing.
                    replacedCell = null;
                }
            }
        }

        /// <summary>
        /// Targets the cell after currentElement at content x = -cellWidth * (currentElement + 1);
        /// with cellWidth 1 on cell 2 the target is x -3. currentElement itself is left for Update
        /// to derive as the content moves. On the last cell the target is left as it was.
        /// </summary>
        public void MoveNext()
        {
            // Clearing the drag flag lets Update resume easing toward the new target.
            isDrag = false;

            if (!ReferenceEquals(null, cells)
                && currentElement >= 0 && currentElement < cells.Count - 1)
            {
                targetPosition = new Vector3(-cellWidth * (currentElement + 1), contentHolder.localPosition.y, contentHolder.localPosition.z);
            }
        }

        /// <summary>
        /// Mirror of MoveNext. On cell 2 with cellWidth 1 the target is x -1; on cell 0 the target
        /// is left as it was.
        /// </summary>
        public void MovePrevious()
        {
            isDrag = false;

            if (!ReferenceEquals(null, cells)
                && currentElement > 0 && currentElement < cells.Count)
            {
                targetPosition = new Vector3(-cellWidth * (currentElement - 1), contentHolder.localPosition.y, contentHolder.localPosition.z);
            }
        }

        /// <summary>
        /// Jumps immediately and wraps, so calling this on the last cell returns to cell 0;
        /// targetPosition is moved along with the content.
        /// </summary>
        public void MoveNextInstant()
        {
            isDrag = false;

            if (!ReferenceEquals(null, cells))
            {
                if(currentElement >= 0 && currentElement < cells.Count - 1)
                {
                    currentElement++;
                }
                else
                {
                    currentElement = 0;
                }        

                // With cellWidth 2, moving to cell 3 gives x -6. Writing the same vector to
                // targetPosition keeps Update from easing the content back toward an older target.
                float currentPositionX = -(currentElement * cellWidth);
                targetPosition = contentHolder.localPosition = new Vector3(currentPositionX, contentHolder.localPosition.y, contentHolder.localPosition.z);
            }
        }

        /// <summary>
        /// Steps back one cell immediately. From cell 0, or from any index outside the list, it
        /// wraps to the last cell, and targetPosition moves with the content.
        /// </summary>
        public void MovePreviousInstant()
        {
            isDrag = false;

            if (!ReferenceEquals(null, cells)) 
            {
                if(currentElement > 0 && currentElement < cells.Count)
                {
                    currentElement--;
                }
                else
                {
                    currentElement = cells.Count - 1;
                }        

                float currentPositionX = -(currentElement * cellWidth);
                targetPosition = contentHolder.localPosition = new Vector3(currentPositionX, contentHolder.localPosition.y, contentHolder.localPosition.z);
            }
        }

        /// <summary>
        /// Wraps element with %, so 10 with 8 cells gives cell 2. C# % keeps the sign, so -1 stays
        /// -1, and an empty cells list throws DivideByZeroException.
        /// </summary>
        public void SwitchToElementInstant(int element)
        {
            currentElement = element % cells.Count;
            float currentPositionX = -(currentElement * cellWidth);
            targetPosition = contentHolder.localPosition = new Vector3(currentPositionX, contentHolder.localPosition.y, contentHolder.localPosition.z);
        }

        /// <summary>
        /// Puts the content back at the origin, then destroys every cell immediately and empties
        /// the list.
        /// </summary>
        public void Clear() {
            contentHolder.transform.localPosition = Vector3.zero;
            foreach (var cell in cells)
            {
                DestroyImmediate(cell);
            }
            cells.Clear();
        }

        public IObservable<int> OnChangeReceiver { get { return onChageSubject; } }

        /// <summary>
        /// Indexes cells directly, so it throws when currentElement is outside the list, for
        /// example after Clear.
        /// </summary>
        public GameObject CurrentCell { get { return cells[currentElement]; } }

        /// <summary>
        /// Change publishing runs before input handling, so a value set by this frame's input is
        /// published on the next frame. Mouse down, hold and up are checked in that order, so a
        /// click that starts and ends in one frame runs all three.
        /// </summary>
        private void Update()
        {
            if (lastCurrentElement != currentElement) 
            {
                lastCurrentElement = currentElement;
                onChageSubject.OnNext(currentElement);
            }

            if (Input.GetMouseButtonDown(0))
            {
                OnMouseButtonDown();
            }

            if(Input.GetMouseButton(0))
            {
                OnMouseButton();
            }
            
            if(Input.GetMouseButtonUp(0))
            {
                OnMouseButtonUp();
            }
            
            // Outside a drag, overscroll past either end snaps currentElement to that end.
            // Otherwise currentElement is the nearest cell: x -2.6 with cellWidth 1 rounds to cell
            // 3. The lerp then covers deltaTime * lerpSpeed of the remaining distance each frame.
            if(!isDrag)
            {
                var positionX = contentHolder.localPosition.x;
                if(positionX > 0)
                {
                    currentElement = 0;
                    startEndDelta = 0;
                }
                else if (positionX < -(cells.Count - 1) * cellWidth)
                {
                    currentElement = cells.Count - 1;
                    startEndDelta = 0;
                }
                else
                {
                    currentElement = Mathf.Abs(Mathf.RoundToInt(positionX 
                                               / cellWidth));
                }
                
                contentHolder.localPosition = Vector3.Lerp(contentHolder.localPosition,
                    targetPosition, Time.deltaTime * lerpSpeed);
            }
        }

        /// <summary>
        /// Projects the pointer onto a plane at this object's distance from innerCamera, converts
        /// the point into this object's local space, and records its offset from the content's x.
        /// </summary>
        private void OnMouseButtonDown()
        {
            isDrag = true;
            lastMousePosition = Input.mousePosition;
            mouseDownPosition = Input.mousePosition;
            var calculatedMousePosition = innerCamera.ScreenToWorldPoint(new Vector3(
                lastMousePosition.x, 
                lastMousePosition.y, 
                Vector3.Distance(innerCamera.transform.position, transform.position)));
            var point = transform.InverseTransformPoint(calculatedMousePosition);
            startContentposition = contentHolder.localPosition.x - point.x;
        }

        private void OnMouseButton()
        {
            lastMousePosition = Input.mousePosition;
            var calculatedMousePosition = innerCamera.ScreenToWorldPoint(new Vector3(
                lastMousePosition.x, 
                lastMousePosition.y, 
                Vector3.Distance(innerCamera.transform.position, transform.position)));
            var point = transform.InverseTransformPoint(calculatedMousePosition);
            // The content follows only the pointer's x; its y and z are forced to 0 while
            // dragging.
            contentHolder.localPosition = new Vector3(point.x + startContentposition, 0f, 0f);
        }

        /// <summary>
        /// A release counts as a swipe only when its horizontal travel reaches minMouseDelta times
        /// the screen width; with the default 0.5 on a 1080-pixel screen that is 540 pixels. A
        /// rightward swipe targets the previous cell and a leftward one the next. A shorter drag
        /// keeps the old target, so the content eases back.
        /// </summary>
        private void OnMouseButtonUp()
        {
            if(isDrag)
            {
                isDrag = false;
                var positionX = contentHolder.localPosition.x;
                startEndDelta = Input.mousePosition.x - mouseDownPosition.x;

                if(Math.Abs(startEndDelta) < Screen.width * minMouseDelta)
                {
                    startEndDelta = 0;
                }

                else if(startEndDelta > 0)
                {
                    MovePrevious();
                }
                else
                {
                    MoveNext();
                }

                if(positionX > 0)
                {
                    currentElement = 0;
                }
                else if (positionX < -(cells.Count - 1) * cellWidth)
                {
                    currentElement = cells.Count - 1;
                }
                else
                {
                    currentElement = Mathf.Abs(Mathf.RoundToInt(positionX 
                        / cellWidth));
                }
                
                var calculatedMousePosition = innerCamera.ScreenToWorldPoint(new Vector3(
                    lastMousePosition.x, 
                    lastMousePosition.y, 
                    Vector3.Distance(innerCamera.transform.position, transform.position)));
                var point = transform.InverseTransformPoint(calculatedMousePosition);
            }
        }

        /// <summary>
        /// Editor context-menu action that gives each cell the local position x = cellWidth * i and
        /// puts it under contentHolder.
        /// </summary>
        [ContextMenu("set creatures to cells")]
        private void AlignToCellSize()
        {
            for(int i = 0; i < cells.Count; i++)
            {
                cells[i].transform.localPosition = new Vector3(cellWidth * i, 0f, 0f);
                cells[i].transform.SetParent(contentHolder);
            }
        }

        /// <summary>
        /// sortedIndexes holds 1-based original indices, and entry i places the original cell
        /// sortedIndexes[i] - 1 into slot i. For example, {3,1,2} puts original cells 2, 0 and 1
        /// into slots 0, 1 and 2. Any exception, such as an unknown index, is logged and ends the
        /// loop, and earlier placements stay in place.
        /// </summary>
        public void Sort(int[] sortedIndexes)
        {
            try
            {
                for (int i = 0; i < sortedIndexes.Length; i++)
                {
                    int characterIndex = sortedIndexes[i] - 1;
                    PlaceAt(cellsById[characterIndex], i);
                }
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
