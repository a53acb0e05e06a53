// Example of the library parts on the engine stand-in: builds the widgets of
// Assets/Resources/Example/Widgets.prefab under a canvas, drives frames with Engine.Step and prints
// what they did: a TableView scrolled over many rows, a MixText whose link is clicked, a
// SortDropDownMenu opened, and a TextList given more messages than it shows.
using System;
using System.Collections.Generic;
using UIExpand;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Demonstrates each widget in turn on one canvas. State is mostly read after Frames or Click has
/// stepped the engine, except the first table reading, which comes straight after ReloadData.
/// </summary>
static class Program
{
    static void Main()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(720, 1280);
        // Passing false keeps the prefab's local layout under the 720 × 1280 canvas.
        GameObject widgets = Object.Instantiate(Resources.Load<GameObject>("Example/Widgets"), canvas.transform, false);
        // One frame lets the new widgets run their first update before they are configured.
        Frames(1);

        // A table of 50 rows, 40 px high with 5 px between, in a 200 px view.
        var table = widgets.transform.Find("table").GetComponent<TableView>();
        table.numOfCell = 50;
        table.cellCreateCall = (view, cell) => cell.GetComponentInChildren<Text>().text = "row " + cell.GetIndex();
        table.ReloadData();
        Console.WriteLine("TableView, 50 rows: " + Rows(table));
        // Pushes the content 900 px up. At 45 px per row (40 high plus 5 between), that is 900 /
        // 45 = 20 rows past the top.
        table.content.anchoredPosition = new Vector2(0, 900);
        Frames(1);
        Console.WriteLine("scrolled down 900 px: " + Rows(table));

        var mix = widgets.transform.Find("mix").GetComponent<MixText>();
        string clicked = null;
        // The listener keeps the last link value, so clicked is reset to null before the second
        // click, letting a miss print none.
        mix.onHrefClick.AddListener(link => clicked = link);
        mix.text = "Go <a href=shop>to the shop</a> now";
        Frames(1);
        // The link's text is drawn as "<color=blue>to the shop</color>", a quad per character.
        Click(mix.gameObject, CharCentre(mix, "Go <color=blue>to the s".Length));
        Console.WriteLine("MixText: a click on \"to the shop\" hit link " + (clicked ?? "none"));
        clicked = null;
        // Index 0 is the "G" of "Go", outside the link.
        Click(mix.gameObject, CharCentre(mix, 0));
        Console.WriteLine("MixText: a click on \"Go\" hit link " + (clicked ?? "none"));

        var menu = widgets.transform.Find("menu").GetComponent<SortDropDownMenu>();
        menu.TitleCell = Resources.Load<GameObject>("Example/Title");
        menu.ContentCell = Resources.Load<GameObject>("Example/Item");
        string[] titles = { "Fruit", "Bread" };
        string[][] items = { new[] { "apple", "pear", "plum" }, new[] { "rye", "wheat" } };
        // Two groups holding 3 and 2 items. The same callback fills cells (clicked false) and
        // reports clicks (clicked true). An item below zero means the group's title cell.
        menu.Register(2, new[] { 3, 2 }, (go, title, item, clicked) =>
        {
            if (clicked) Console.WriteLine("SortDropDownMenu: clicked " + (item < 0 ? titles[title] : items[title][item]));
            else go.GetComponentInChildren<Text>().text = item < 0 ? titles[title] : items[title][item];
        });
        // The closed height, for comparison once Fruit is open.
        float closed = ((RectTransform)menu.transform).sizeDelta.y;
        Click(menu.GetTitle(0), Vector2.zero);
        // Ten frames, a third of a second.
        Frames(10);
        var shown = new List<string>();
        for (int i = 0; i < 3; i++) shown.Add(menu.GetContent(0, i).GetComponentInChildren<Text>().text);
        Console.WriteLine("SortDropDownMenu: opened Fruit: " + string.Join(", ", shown) + "; height " + closed + " -> "
            + ((RectTransform)menu.transform).sizeDelta.y + ", Bread moved down to y " + ((RectTransform)menu.GetTitle(1).transform).anchoredPosition.y);
        // Group 0, item 1 is "pear".
        Click(menu.GetContent(0, 1), Vector2.zero);

        var log = widgets.transform.Find("log").GetComponent<TextList>();
        // Five messages, the last a warning, to compare with how many the list shows.
        for (int i = 1; i <= 5; i++) log.AddText("message " + i, i == 5 ? TextList.TextType.Warning : TextList.TextType.Normal);
        Console.WriteLine("TextList, 5 messages added, " + log.numOfShow + " shown: " + Messages(log));
        // 75 frames at 1/30 s make 2.5 s; after 25 more, 100 frames make about 3.3 s.
        Frames(75);
        Console.WriteLine("2.5 s later: " + Messages(log));
        Frames(25);
        Console.WriteLine("3.3 s later: " + Messages(log));
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Step(1 / 30f);
    }

    static void Click(GameObject go, Vector2 screenPoint)
    {
        // Sends only the click event, straight to go, with no press or release, then steps one
        // frame.
        ExecuteEvents.Execute(go, new PointerEventData(null) { position = screenPoint }, ExecuteEvents.pointerClickHandler);
        Frames(1);
    }

    // Where the character's quad sits on the screen.
    static Vector2 CharCentre(Text text, int index)
    {
        Vector3[] v = text.canvasRenderer.mesh.vertices;
        // Each character has four vertices. Averaging the first and third, opposite corners, gives
        // the quad's centre, e.g. vertices 92 and 94 for index 23, which TransformPoint takes from
        // the text's local space to world space.
        return text.transform.TransformPoint((v[4 * index] + v[4 * index + 2]) / 2);
    }

    static string Rows(TableView table)
    {
        var rows = new List<string>();
        // Any shown cell replaces these starting values. With no shown cell the text reads
        // MaxValue and -1.
        int first = int.MaxValue, last = -1;
        foreach (Transform cell in table.content)
        {
            int index = cell.GetComponent<TableViewCell>().GetIndex();
            // Cells placed beyond x -1000 are treated as hidden: left out of the range, yet still
            // counted in childCount.
            if (((RectTransform)cell).anchoredPosition.x < -1000) continue;
            first = Math.Min(first, index);
            last = Math.Max(last, index);
        }
        return "rows " + first + "-" + last + " shown, by " + table.content.childCount + " cell objects";
    }

    static string Messages(TextList log)
    {
        var texts = new List<Text>(log.GetComponentsInChildren<Text>());
        // Sorted by anchored y, smallest first, so messages print in their vertical order.
        texts.Sort((a, b) => a.rectTransform.anchoredPosition.y.CompareTo(b.rectTransform.anchoredPosition.y));
        var list = texts.ConvertAll(t => "\"" + t.text + "\" at y " + t.rectTransform.anchoredPosition.y + " alpha " + t.color.a.ToString("0.0"));
        return list.Count == 0 ? "none left" : string.Join(", ", list);
    }
}
