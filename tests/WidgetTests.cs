// The parts offered to views and the level: RoleController and its actions,
// RenderController's effects, and the UI widgets, built from Assets/Resources/Example.
using System;
using System.Collections.Generic;
using UIExpand;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class WidgetTests : GameTest
{
    /// <summary>
    /// Uses the ServiceTests loop so that each frame also runs GameManager's update, which role
    /// movement and actions need.
    /// </summary>
    static void Frames(int n) => ServiceTests.Frames(n);

    static RoleController NewRole(out GameObject go)
    {
        // The role's GameObject starts at the origin with identity rotation, which the positions
        // and directions below rely on.
        go = new GameObject("role");
        var role = new RoleController();
        role.Init();
        role.SetGameObject(go);
        role.AddNavAgent();
        return role;
    }

    /// <summary>
    /// Compares by distance, with a default tolerance of 0.001 units, because the positions come
    /// from per-frame movement.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", was " + actual);

    [Fact]
    public void A_role_moves_by_an_offset_to_a_point_and_along_a_path_and_turns_smoothly()
    {
        RoleController role = NewRole(out GameObject go);
        Transform t = go.transform;
        // One unit along z takes three frames to reach, but the role reports idle only on the
        // frame after it arrives.
        role.MoveBy(new Vector3(0, 0, 1));
        Frames(3);
        Near(new Vector3(0, 0, 1), t.position);
        Assert.False(role.IsStandIdle());
        Frames(1);
        Assert.True(role.IsStandIdle());

        // With the speed scale halved, three frames cover only 0.5 of the three units; MoveTo
        // turns the role to face +x before any frame runs.
        role.SetMoveSpeedScale(0.5f);
        role.MoveTo(new Vector3(3, 0, 1));
        Near(Vector3.right, t.forward);
        Frames(3);
        Near(new Vector3(0.5f, 0, 1), t.position);
        Frames(20);
        Assert.True(role.IsStandIdle());
        // The move stops within 0.32 units of the target rather than exactly on it.
        Assert.True(Vector3.Distance(new Vector3(3, 0, 1), t.position) < 0.32f);

        // PathFinding returns true for a reachable point; on arrival the role is idle and the nav
        // agent has no path left.
        Assert.True(role.PathFinding(new Vector3(3, 0, 4)));
        Frames(12);
        Near(new Vector3(3, 0, 4), t.position, 0.1f);
        Assert.True(role.IsStandIdle() && !role._navAgent.hasPath);
        // With 0.5 passed, the role is expected near z 5.5 after nine frames, half of the three
        // units; twelve more frames let the walk end before the turning checks.
        Assert.True(role.PathFinding(new Vector3(3, 0, 7), 0.5f));
        Frames(9);
        Near(new Vector3(3, 0, 5.5f), t.position, 0.15f);
        Frames(12);

        // The role first snaps to face +z; the smooth turn to +x is expected to be 54 degrees
        // short after three frames, and complete after nine.
        role.LookAtDir(Vector3.forward, RoleController.RotationType.ImmediateFront);
        role.SmoothLookAt(Vector3.right);
        Frames(3);
        Assert.Equal(54, Quaternion.Angle(t.rotation, Quaternion.LookRotation(Vector3.right)), 1);
        Frames(6);
        Near(Vector3.right, t.forward);
        // ImmediateBack turns the role to face away from the given direction at once.
        role.LookAtDir(Vector3.right, RoleController.RotationType.ImmediateBack);
        Near(-Vector3.right, t.forward);

        role.MoveBy(Vector3.forward);
        // The move is started and the role destroyed; moveState staying at Direction after ten
        // frames shows that no later update changes it.
        role.Destroy();
        Frames(10);
        Assert.Equal(RoleController.MoveState.Direction, role.moveState);
    }

    [Fact]
    public void Actions_end_once_with_their_result_and_a_new_action_breaks_the_running_one()
    {
        RoleController role = NewRole(out GameObject go);
        role._animator = go.AddComponent<Animator>();
        // Only Idle and Attack are listed as animator states, so the Missing action below cannot
        // play.
        role._animator.states = "Idle,Attack";
        var results = new List<string>();
        role.PlayAnimationAction("Attack", 0.2f, ok => results.Add("attack " + ok));
        Assert.True(role.IsPlayingAnimation("Attack"));
        // While the attack action runs, the role can neither move nor start a move.
        Assert.False(role.CanMove() || role.TryMove());
        Frames(8);
        role.PlayAnimationAction("Missing", 0.2f, ok => results.Add("missing " + ok));
        Frames(8);
        bool over = false;
        role.PlayLoopAnimation("Idle", () => over, ok => results.Add("loop " + ok));
        Frames(3);
        over = true;
        Frames(1);
        // Each action reports once and in order: the attack succeeds, the missing animation fails,
        // and the loop succeeds once its predicate turns true.
        Assert.Equal(new[] { "attack True", "missing False", "loop True" }, results);
        Assert.True(role.IsStandIdle());

        var target = new GameObject("target").transform;
        target.position = new Vector3(0, 0, 4);
        // The approach stops one unit short of the target at z 4, so z about 3 is accepted within
        // 2.9 to 3.4.
        role.PlayAction(new ApproachAction(role, target, 1, ok => results.Add("approach " + ok)));
        Frames(12);
        Assert.Equal("approach True", results[3]);
        Assert.True(go.transform.position.z > 2.9f && go.transform.position.z < 3.4f);
        role.PlayAction(new AutoMoveAction(role, new Vector3(0, 0, -2), ok => results.Add("walk " + ok)));
        Frames(2);
        // A walk action allows moving, unlike the attack action above.
        Assert.True(role.TryMove());
        role.PlayAction(new AutoMoveAction(role, new Vector3(2, 0, 0), ok => results.Add("walk " + ok)));
        // The second walk breaks the first and the animation breaks the second, so both report
        // false and the role is left with no move state.
        role.PlayAnimationAction("Attack", 1, null);
        Assert.Equal(new[] { "walk False", "walk False" }, results.GetRange(4, 2));
        Assert.Equal(RoleController.MoveState.None, role.moveState);
    }

    [Fact]
    public void Render_effects_switch_keywords_shaders_and_timed_colours_and_leave_ghosts_behind()
    {
        var go = new GameObject("hero", typeof(CharacterController));
        var body = new GameObject("body", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        // The Shadow tag lets the shader type change below skip this renderer while keyword
        // effects still reach it.
        var shadow = new GameObject("shadow", typeof(MeshRenderer)) { tag = "Shadow" }.GetComponent<MeshRenderer>();
        body.transform.SetParent(go.transform);
        shadow.transform.SetParent(go.transform);
        var render = go.AddComponent<RenderController>();
        const byte Rim = (byte)RenderController.ShaderEffect.Rim;
        render.SetShaderEffect(Rim, true);
        Assert.True(body.material.IsKeywordEnabled("Rim") && shadow.material.IsKeywordEnabled("Rim"));
        Assert.False(render.IsEffectModify((byte)RenderController.ShaderEffect.Hurt));
        render.SetShaderType(RenderController.ShaderType.TransmitType);
        Assert.Equal("Role/Transmit", body.material.shader.name);
        Assert.Equal("Standard", shadow.material.shader.name);

        // A second rim effect while the first is running is ignored, so the colour stays red.
        render.AddRimEffect(0.5f, Color.red);
        render.AddRimEffect(0.5f, Color.white);
        Assert.Equal(Color.red, body.material.GetColor("_RimColor"));
        render.SetHurtControl(0.3f, Color.red, false);
        // After 0.6 s both the 0.5 s rim and the 0.3 s hurt effect have run out: the rim colour is
        // clear and the hurt alpha is zero.
        Run(0.6f);
        Assert.Equal(Color.clear, body.material.GetColor("_RimColor"));
        Assert.Equal(0, body.material.GetColor("_HurtControl").a);
        render.SetShaderEffect(Rim, false);
        Assert.False(body.material.IsKeywordEnabled("Rim"));

        go.transform.position = new Vector3(2, 0, 0);
        render.OpenGhostShadow();
        // After 0.1 s a ghost copy is expected at the hero's position, with a baked mesh per part
        // drawn with the ghost shader.
        Run(0.1f);
        GameObject ghost = GameObject.Find("Ghost");
        Assert.Equal(go.transform.position, ghost.transform.position);
        Transform part = ghost.transform.Find("GhostPart0");
        Material material = part.GetComponent<MeshRenderer>().material;
        Mesh mesh = part.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal("Role/GhostShadow", material.shader.name);
        // After 1.3 more seconds the ghost, its mesh and its material are all expected to be
        // destroyed.
        Run(1.3f);
        Assert.True(ghost == null && mesh == null && material == null);
    }

    static GameObject Widgets()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(720, 1280);
        // Every call builds a new 720 by 1280 canvas with its own widget tree; one stepped frame
        // sets the widgets up before use.
        GameObject widgets = Object.Instantiate(Resources.Load<GameObject>("Example/Widgets"), canvas.transform, false);
        Engine.Step(Host.FrameTime);
        return widgets;
    }

    /// <summary>
    /// Each call creates a fresh Widgets tree, so tests never share widget state.
    /// </summary>
    static T Part<T>(string path) => Widgets().transform.Find(path).GetComponent<T>();
    static string Label(Component cell) => cell.GetComponentInChildren<Text>().text;

    static void Click(GameObject go, Vector2 screenPoint = default)
    {
        // Sends a pointer click at the given screen point, then steps a frame so that work started
        // by the click runs.
        ExecuteEvents.Execute(go, new PointerEventData(null) { position = screenPoint }, ExecuteEvents.pointerClickHandler);
        Engine.Step(Host.FrameTime);
    }

    [Fact]
    public void A_table_view_shows_the_rows_in_view_with_reused_cells_and_closes_up_a_removed_row()
    {
        var table = Part<TableView>("table");
        table.numOfCell = 50;
        table.cellCreateCall = (view, cell) => cell.GetComponentInChildren<Text>().text = "row " + cell.GetIndex();
        table.ReloadData();
        // Only five cells are built for the visible rows, and rows are 45 px high, so the content
        // is 2250 px tall.
        Assert.Equal(5, table.content.childCount);
        Assert.Equal("row 4", Label(table.CellAtIndex(4)));
        Assert.Equal(50 * 45, table.content.rect.height);
        // Scrolls in 100 px steps with one frame each, so cells are recycled gradually rather than
        // in one jump.
        for (int y = 100; y <= 900; y += 100)
        {
            table.content.anchoredPosition = new Vector2(0, y);
            Engine.Step(Host.FrameTime);
        }
        Assert.Equal(6, table.content.childCount);
        Assert.Null(table.CellAtIndex(19));
        Assert.Equal("row 24", Label(table.CellAtIndex(24)));
        Assert.Null(table.CellAtIndex(25));
        // 2250 minus 905 is 1345; row 20 spans 900 to 945 px from the top, and 905 falls inside
        // it.
        Assert.Equal(20, table.IndexFromOffset(50 * 45 - 905));

        // Removing row 21 moves every later row up one place: cell 21 now shows row 22 at y -945.
        table.RemoveCell(21);
        Assert.Equal(49, table.numOfCell);
        Assert.Equal("row 22", Label(table.CellAtIndex(21)));
        Assert.Equal(-21 * 45, table.CellAtIndex(21)._rectTransform.anchoredPosition.y);
        Assert.Equal("row 24", Label(table.CellAtIndex(24)));
        Assert.Equal(-24 * 45, table.CellAtIndex(24)._rectTransform.anchoredPosition.y);
        Assert.Equal(49 * 45, table.content.rect.height);
        // Rows removed one after another: every live cell keeps showing its own row, and a row left bare is filled.
        var rows = new List<string>();
        for (int i = 0; i < 50; i++) rows.Add("row " + i);
        rows.RemoveAt(21);
        // Labels come from the rows list, so after each removal a cell is expected to show the
        // list entry at its own index.
        table.cellCreateCall = (view, cell) => cell.GetComponentInChildren<Text>().text = rows[cell.GetIndex()];
        table.ReloadAllCell();
        // Row 23 lies inside the view and row 10 above it; both are removed from the list and the
        // table before one frame runs.
        foreach (int row in new[] { 23, 10 })
        {
            rows.RemoveAt(row);
            table.RemoveCell(row);
        }
        Engine.Step(Host.FrameTime);
        for (int i = 20; i <= 24; i++) Assert.Equal(rows[i], Label(table.CellAtIndex(i)));
        Assert.Equal(6, table.content.childCount);
    }

    [Fact]
    public void A_horizontal_table_of_several_rows_scrolls_to_a_share_of_its_length_and_past_its_end()
    {
        var table = Part<TableView>("table");
        table.horizontal = true;
        table.vertical = false;
        table.numOfCell = 50;
        table.ReloadData();
        // Four 45 px rows fill the 200 px view; columns are 305 px wide, so the middle one holds items 24-27.
        table.SetOffsetPercent(0.5f);
        Engine.Step(Host.FrameTime);
        Assert.Null(table.CellAtIndex(0));
        Rect view = ((RectTransform)table.transform).rect;
        for (int i = 24; i < 28; i++)
        {
            RectTransform cell = table.CellAtIndex(i)._rectTransform;
            Assert.True(view.Contains(table.transform.InverseTransformPoint(cell.TransformPoint(cell.rect.center))));
        }
        // Scrolling far past the end still leaves only four cells, one column of rows.
        table.content.anchoredPosition = new Vector2(-4000, 0);
        Engine.Step(Host.FrameTime);
        Assert.Equal(4, table.content.childCount);
    }

    [Fact]
    public void A_chat_list_adds_at_the_bottom_and_recycles_the_rows_pushed_out_of_view()
    {
        var chat = Part<UnfixedTableView>("chat");
        chat.ReloadData();
        // Rows stand 45 px apart: row 0 sits at y 155 and row 2 at y 65.
        Assert.Equal(155, chat.CellAtIndex(0)._rectTransform.anchoredPosition.y);
        Assert.Equal(65, chat.CellAtIndex(2)._rectTransform.anchoredPosition.y);
        for (int i = 0; i < 5; i++)
        {
            chat.AddCellToEnd();
            Engine.Step(Host.FrameTime);
        }
        // After five additions the newest row, 7, sits at y 0 with row 3 four rows above at 180;
        // row 2 has been pushed out and recycled, leaving six children.
        Assert.Equal(0, chat.CellAtIndex(7)._rectTransform.anchoredPosition.y);
        Assert.Equal(180, chat.CellAtIndex(3)._rectTransform.anchoredPosition.y);
        Assert.Null(chat.CellAtIndex(2));
        Assert.Equal(6, chat.content.childCount);
    }

    [Fact]
    public void A_top_down_list_scrolls_past_its_first_screen_and_back_and_forth_with_each_row_shown_once()
    {
        var list = Part<UnfixedTableView>("chat");
        list.createSequence = UnfixedTableView.CreateSequence.TopToBottom;
        list.numOfCell = 20;
        list.ReloadData();
        // Scrolls down past the first screen, back up and down again, ending at 90.
        foreach (float y in new float[] { 60, 100, 20, 90 })
        {
            list.content.anchoredPosition = new Vector2(0, y);
            Engine.Step(Host.FrameTime);
        }
        // Rows are 40 px with 5 px between, so the view from 90 to 290 shows rows 2-6.
        for (int i = 2; i <= 6; i++) Assert.Equal(-45 * i, list.CellAtIndex(i)._rectTransform.anchoredPosition.y);
        int shown = 0;
        // Cells at x -1000 or less are not counted as shown.
        foreach (Transform cell in list.content) if (((RectTransform)cell).anchoredPosition.x > -1000) shown++;
        Assert.Equal(5, shown);
    }

    [Fact]
    public void A_chat_list_that_saves_row_heights_reloads_with_other_rows_and_adds_at_the_bottom()
    {
        var chat = Part<UnfixedTableView>("chat");
        chat.saveHeight = true;
        float height = 60;
        // Each created cell takes the current height, so the first reload builds 60 px rows and
        // the second 40 px rows.
        chat.cellCreateCall = (view, cell) => cell.SetHeight(height);
        chat.numOfCell = 6;
        chat.ReloadData();
        height = 40;
        chat.numOfCell = 3;
        chat.ReloadData();
        for (int i = 0; i < 3; i++)
        {
            chat.AddCellToEnd();
            Engine.Step(Host.FrameTime);
        }
        // Rows 1-5 of 40 px and their 5 px gaps.
        Assert.Equal(180, chat.CellAtIndex(1)._rectTransform.anchoredPosition.y);
        Assert.Equal(225, chat.content.rect.height);
    }

    [Fact]
    public void A_drop_down_menu_opens_a_title_over_frames_pushing_the_next_title_down_and_closes_it()
    {
        var menu = Part<SortDropDownMenu>("menu");
        var rect = (RectTransform)menu.transform;
        menu.TitleCell = Resources.Load<GameObject>("Example/Title");
        menu.ContentCell = Resources.Load<GameObject>("Example/Item");
        var calls = new List<string>();
        // Two titles with three and two items; the callback receives the title, the item (-1 for a
        // title) and whether it was clicked.
        menu.Register(2, new[] { 3, 2 }, (go, title, item, clicked) => calls.Add(title + "/" + item + (clicked ? " clicked" : "")));
        // Closed, the menu is 84 px high: two 40 px titles with 4 px between them.
        Assert.Equal(84, rect.sizeDelta.y);
        float next() => ((RectTransform)menu.GetTitle(1).transform).anchoredPosition.y;
        Assert.Equal(-64, next());

        Click(menu.GetTitle(0));
        // Opening is animated: right after the click, title 1 has not yet reached its open
        // position.
        Assert.True(next() > -166);
        for (int i = 0; i < 9; i++) Engine.Step(Host.FrameTime);
        // Nine frames finish the opening: the menu grows by 102 px, from 84 to 186, and title 1
        // moves down by the same 102 px.
        Assert.Equal(186, rect.sizeDelta.y);
        Assert.Equal(-166, next(), 1);
        // Both titles are created first, then title 0's three items as it opens, then the click on
        // title 0 is reported.
        Assert.Equal(new[] { "0/-1", "1/-1", "0/0", "0/1", "0/2", "0/-1 clicked" }, calls);
        Click(menu.GetContent(0, 2));
        Assert.Equal("0/2 clicked", calls[6]);

        Click(menu.GetTitle(0));
        for (int i = 0; i < 9; i++) Engine.Step(Host.FrameTime);
        Assert.Equal(84, rect.sizeDelta.y);
        Assert.Equal(-64, next(), 1);
    }

    [Fact]
    public void A_drop_down_menu_keeps_an_added_item_under_its_title_and_its_height_as_titles_come_and_go()
    {
        var menu = Part<SortDropDownMenu>("menu");
        menu.TitleCell = Resources.Load<GameObject>("Example/Title");
        menu.ContentCell = Resources.Load<GameObject>("Example/Item");
        var clicks = new List<string>();
        SortDropDownMenu.CreatObj call = (go, title, item, clicked) => { if (clicked) clicks.Add(title + "/" + item); };
        menu.Register(2, new[] { 3, 2 }, call);
        void Toggle(int title)
        {
            Click(menu.GetTitle(title));
            for (int i = 0; i < 9; i++) Engine.Step(Host.FrameTime);
        }
        Toggle(0);
        // Item 3 is added under title 0, then a new title is inserted at 0, so the old title and
        // its added item move to title 1, as the click shows.
        menu.RegisterContentByOrder(0, 3, call);
        menu.RegisterTitleByOrder(0, 1, call);
        Click(menu.GetContent(1, 3));
        Assert.Equal("1/3", clicks[clicks.Count - 1]);

        // The opened title is closed again and then removed: two closed titles of 40 px, 4 px apart, are left.
        Toggle(1);
        menu.CancelTitleByOrder(1);
        Assert.Equal(84, ((RectTransform)menu.transform).sizeDelta.y);
    }

    [Fact]
    public void A_mixed_text_reports_a_click_on_its_link_and_ignores_one_beside_it()
    {
        var mix = Part<MixText>("mix");
        var clicked = new List<string>();
        mix.onHrefClick.AddListener(clicked.Add);
        // The link is rendered as blue text, so the character indices below count the colour tags
        // that replace the anchor tags.
        mix.text = "Go <a href=shop>to the shop</a> now";
        Engine.Step(Host.FrameTime);
        Vector2 At(int index)
        {
            Vector3[] v = mix.canvasRenderer.mesh.vertices;
            // Each character has a quad of four vertices; the mean of the first and third is the
            // character's centre.
            return mix.transform.TransformPoint((v[4 * index] + v[4 * index + 2]) / 2);
        }
        // Only the first click is inside the link; the others land on "o" before it and "n" after
        // it.
        Click(mix.gameObject, At("Go <color=blue>to the s".Length));
        Click(mix.gameObject, At(1));
        Click(mix.gameObject, At("Go <color=blue>to the shop</color> n".Length));
        Assert.Equal(new[] { "shop" }, clicked);
    }

    [Fact]
    public void A_text_list_shows_the_newest_messages_then_fades_and_removes_them()
    {
        var log = Part<TextList>("log");
        // Four messages are added, the last as a warning; only the three newest are shown.
        for (int i = 1; i <= 4; i++) log.AddText("m" + i, i == 4 ? TextList.TextType.Warning : TextList.TextType.Normal);
        Text[] texts = log.GetComponentsInChildren<Text>();
        Assert.Equal(3, texts.Length);
        Text newest = Array.Find(texts, t => t.text == "m4");
        Assert.Equal(new Color(1, 1, 0), newest.color);
        Assert.Equal(0, newest.rectTransform.anchoredPosition.y);
        // The newest line sits at 0, and m2, two lines above it, at 70.
        Assert.Equal(70, Array.Find(texts, t => t.text == "m2").rectTransform.anchoredPosition.y);
        Assert.DoesNotContain(texts, t => t.text == "m1");
        Run(2.5f);
        // At 2.5 s the newest line has faded to about half alpha; by 3.1 s every line is removed.
        Assert.Equal(0.5f, newest.color.a, 1);
        Run(0.6f);
        Assert.Empty(log.GetComponentsInChildren<Text>());
    }

    [Fact]
    public void A_tab_loads_its_panel_once_and_shows_it_while_on()
    {
        var parent = new GameObject("panels", typeof(RectTransform)).transform;
        var go = new GameObject("tab", typeof(RectTransform));
        // The tab is set up while inactive and activated with isOn true; its panel is under
        // trParent by the time activation returns.
        go.SetActive(false);
        var tab = go.AddComponent<TabView>();
        tab.graphic = new GameObject("check", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        tab.uiPath = "Example/Item";
        tab.trParent = (RectTransform)parent;
        tab.isOn = true;
        go.SetActive(true);
        GameObject created = null;
        int shows = 0;
        tab.uiCreateCall = ui => created = ui;
        tab.uiShowCall = () => shows++;
        Assert.Equal(1, parent.childCount);
        // The create and show callbacks, set after activation, are expected to run once the next
        // frame has been stepped.
        Engine.Step(Host.FrameTime);
        Assert.Same(parent.GetChild(0).gameObject, created);
        Assert.Equal(1, shows);
        // Turning the tab off hides the panel and turning it on shows it again, counting a second
        // show without a second instance.
        tab.isOn = false;
        Assert.False(created.activeSelf);
        tab.isOn = true;
        Assert.True(created.activeSelf);
        Assert.Equal(2, shows);
        Assert.Equal(1, parent.childCount);
    }

    [Fact]
    public void A_number_field_keeps_its_number_inside_its_interval()
    {
        var field = new GameObject("count", typeof(RectTransform)).AddComponent<InputFieldNumber>();
        // A new field shows 1; SetNumber(500) is brought down to 99.
        Assert.Equal("1", field.text);
        field.SetNumber(500);
        Assert.Equal("99", field.text);
        // A typed value is brought into range on deselect: -7 becomes 1, 250 becomes 99, and text
        // that is not a number becomes 1.
        foreach (var (typed, kept) in new[] { ("-7", "1"), ("250", "99"), ("42", "42"), ("x", "1") })
        {
            field.OnSelect(null);
            field.text = typed;
            field.OnDeselect(null);
            Assert.Equal(kept, field.text);
        }
        // With SetInterval(10, 5), setting 3 is expected to give 10.
        field.SetInterval(10, 5);
        field.SetNumber(3);
        Assert.Equal("10", field.text);
    }

    [Fact]
    public void A_gradient_colours_the_text_from_its_top_to_its_bottom()
    {
        var go = new GameObject("title", typeof(RectTransform), typeof(Text), typeof(UITextGradient));
        var gradient = go.GetComponent<UITextGradient>();
        gradient.topColor = new Color32(255, 0, 0, 255);
        gradient.bottomColor = new Color32(0, 0, 255, 255);
        go.GetComponent<Text>().text = "A\nB";
        Engine.Step(Host.FrameTime);
        Color32[] colors = go.GetComponent<CanvasRenderer>().mesh.colors32;
        Assert.Equal(gradient.topColor, colors[0]);
        Assert.Equal(gradient.bottomColor, colors[colors.Length - 1]);
        // colors[3] is expected halfway between the two colours, 127 of 255 for red and blue.
        Assert.Equal(new Color32(127, 0, 127, 255), colors[3]);
    }

    [Fact]
    public void A_model_view_shows_its_model_through_a_camera_and_texture_that_its_destruction_frees()
    {
        static UIModelViewRT View()
        {
            var root = new GameObject("view", typeof(RectTransform));
            root.SetActive(false);
            // The RawImage child exists before the component is added and the root is activated.
            new GameObject("RawImage", typeof(RectTransform), typeof(RawImage)).transform.SetParent(root.transform);
            var added = root.AddComponent<UIModelViewRT>();
            root.SetActive(true);
            return added;
        }
        UIModelViewRT view = View();
        GameObject go = view.gameObject;
        RawImage image = go.GetComponentInChildren<RawImage>();
        Camera cam = UIModelViewRT.rtList[0].GetComponent<Camera>();
        Assert.Same(cam.targetTexture, image.texture);
        // The camera renders into a 400 px texture that the RawImage shows; the image stays
        // disabled until a model is set.
        Assert.Equal(400, cam.targetTexture.width);
        Assert.False(image.enabled);

        var model = new GameObject("model");
        view.SetViewObject(model);
        Assert.True(image.enabled);
        Assert.Same(cam.transform, model.transform.parent);
        // The model is placed under the camera, 5 units in front of it and 1 unit down.
        Assert.Equal(new Vector3(0, -1, 5), model.transform.localPosition);
        view.SetViewObject(new GameObject("other"));
        Engine.Step(Host.FrameTime);
        // Setting another model destroys the previous one once the frame has run.
        Assert.True(model == null);

        Object.Destroy(go);
        Engine.Step(Host.FrameTime);
        Engine.Step(Host.FrameTime);
        // Destroying the view frees its camera and removes it from rtList after two frames.
        Assert.True(cam == null);
        Assert.Empty(UIModelViewRT.rtList);

        // A camera made after another view is freed keeps clear of the cameras still in use.
        UIModelViewRT first = View();
        View();
        Object.Destroy(first.gameObject);
        Engine.Step(Host.FrameTime);
        View();
        Assert.NotEqual(UIModelViewRT.rtList[0].transform.position, UIModelViewRT.rtList[1].transform.position);

        // The plain view keeps its model in the panel, before the panel's own camera.
        var panel = new GameObject("panel", typeof(RectTransform));
        new GameObject("Camera", typeof(Camera)).transform.SetParent(panel.transform);
        var statue = new GameObject("statue").transform;
        panel.AddComponent<UIModelView>().SetViewObject(statue.gameObject);
        Assert.Same(panel.transform, statue.parent);
        // The plain view places its model 5 units behind the panel's origin and turns it to 150
        // degrees.
        Assert.Equal(new Vector3(0, -1, -5), statue.localPosition);
        Assert.Equal(150, statue.localEulerAngles.y, 2);
    }

    [Fact]
    public void A_double_click_is_two_clicks_in_a_fifth_of_a_second_at_one_place()
    {
        var go = new GameObject("button");
        int doubles = 0;
        UIEventTrigger.AddDoubleClickEvent(go, data => doubles++);
        Vector2 a = new Vector2(10, 10), b = new Vector2(50, 10);
        // Waits between the five clicks: the first two are 0.1 s apart at one place, the third
        // comes 0.3 s later, the fourth 0.1 s later but elsewhere, and the fifth 0.1 s later at
        // that same place, so only the second and fifth make double clicks.
        float[] waits = { 0.1f, 0.3f, 0.1f, 0.1f };
        Vector2[] places = { a, a, a, b, b };
        for (int i = 0; i < places.Length; i++)
        {
            if (i > 0) Run(waits[i - 1]);
            ExecuteEvents.Execute(go, new PointerEventData(null) { position = places[i] }, ExecuteEvents.pointerClickHandler);
            if (i == 1) Assert.Equal(1, doubles);
        }
        Assert.Equal(2, doubles);
    }
}
