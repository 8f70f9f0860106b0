// Stand-in for the Infinity Scroll View asset: a pooled list on a ScrollRect whose items show the indexes visible at its scroll position.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OneP.InfinityScrollView
{
    public class InfinityScrollView : MonoBehaviour
    {
        public int itemGenerate = 10;   // pooled items
        public GameObject itemPrefab;   // an item: carries an InfinityBaseItem; its height is the row height
        readonly List<InfinityBaseItem> items = new List<InfinityBaseItem>();
        int count;

        RectTransform Content => GetComponent<ScrollRect>().content ?? (RectTransform)transform;
        float RowHeight => Mathf.Max(1f, itemPrefab.GetComponent<RectTransform>().sizeDelta.y);

        public void Setup(int count)
        {
            this.count = count;
            RectTransform content = Content;
            while (items.Count < itemGenerate)
            {
                GameObject item = Instantiate(itemPrefab);
                item.transform.SetParent(content, false);
                items.Add(item.GetComponent<InfinityBaseItem>());
            }
            if (content != transform) content.sizeDelta = new Vector2(content.sizeDelta.x, count * RowHeight);
        }

        // Rows stand from the top of the content, which is placed at the scroll position; the pool shows the rows from the first one visible.
        public void InternalReload()
        {
            RectTransform content = Content;
            float h = RowHeight, contentHeight = count * h, viewHeight = ((RectTransform)transform).rect.height;
            float top = (1f - GetComponent<ScrollRect>().verticalNormalizedPosition) * Mathf.Max(0f, contentHeight - viewHeight);
            float rowsTop = viewHeight / 2f + top;
            if (content != transform)
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, viewHeight / 2f - contentHeight / 2f + top);
                rowsTop = contentHeight / 2f;
            }
            int first = Mathf.Clamp((int)(top / h), 0, Mathf.Max(0, count - items.Count));
            for (int k = 0; k < items.Count; k++)
            {
                int index = first + k;
                items[k].gameObject.SetActive(index < count);
                if (index >= count) continue;
                items[k].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, rowsTop - (index + 0.5f) * h);
                items[k].Reload(this, index);
            }
        }
    }

    public class InfinityBaseItem : MonoBehaviour
    {
        public virtual void Reload(InfinityScrollView _infinity, int _index) { }
    }
}
