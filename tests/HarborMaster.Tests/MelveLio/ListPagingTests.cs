/*
 * Drives a CGuiList in a shop scene through three cases: paging with arrow buttons, shader
 * swapping for elements added before the list's first frame, and stepping back a page when
 * removals empty the current page. Each test registers the GUI and logic managers, starts
 * ShopLogic and builds a screen that holds the list. EngineLoop frames are then advanced so the
 * list applies page changes and element state. ShownItems reports which element indexes are
 * enabled, and that is how page contents are checked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace HarborMaster.Tests.MelveLio
{
    public class ListPagingTests : MelveLioTest
    {
        public class ShopLogic : CLogicGui
        {
            public ShopLogic() { Scene = "Shop"; }
        }

        CGuiList m_List;
        CGuiButton m_Left, m_Right;

        /// <summary>A shop scene's list: two elements a page, five elements, arrow buttons, no swiping.</summary>
        void BuildShop()
        {
            AddManager<CGuiManager>();
            AddManager<CLogicManager>();
            StartGuiLogic<ShopLogic>();
            GameObject screen;
            m_List = BuildScreenWith<CGuiList>(out screen);
            m_List.SwipeEnabled = false;
            m_List.NumElementsPerPage = 2;
            m_List.NumElementsHorizontal = 2;
            m_Left = new GameObject("ArrowLeft").AddComponent<CGuiButton>();
            m_Right = new GameObject("ArrowRight").AddComponent<CGuiButton>();
            m_List.ButtonArrowLeft = m_Left;
            m_List.ButtonArrowRight = m_Right;
            // One frame runs before the elements are appended and one after. With two elements a
            // page, the five elements form three pages of 2, 2 and 1.
            EngineLoop.RunFrame();
            for (int i = 0; i < 5; i++)
            {
                m_List.AppendElement(new GameObject("Item" + i).AddComponent<CGuiElement>());
            }
            EngineLoop.RunFrame();
        }

        int[] ShownItems()
        {
            // Maps each element to its index when enabled and to -1 otherwise, then drops the -1
            // entries, leaving the indexes on the shown page.
            return m_List.Elements.Select((e, i) => e.OwnEnabled ? i : -1).Where(i => i >= 0).ToArray();
        }

        [Fact]
        public void ArrowButtonsPageThroughTheElements()
        {
            BuildShop();
            Assert.Equal(3, m_List.NumPages);
            Assert.Equal(new[] { 0, 1 }, ShownItems());
            // On the first page the left arrow is disabled.
            Assert.False(m_Left.Enabled);

            m_List.OnGuiButtonReleased(m_Right, "");
            EngineLoop.RunFrame();
            Assert.Equal(1, m_List.CurrentPage);
            Assert.Equal(new[] { 2, 3 }, ShownItems());
            Assert.True(m_Left.Enabled && m_Right.Enabled);

            // Two more presses from page 1 would go past page 2. The list stays on page 2, which
            // shows only item 4 and disables the right arrow.
            m_List.OnGuiButtonReleased(m_Right, "");
            m_List.OnGuiButtonReleased(m_Right, "");            // no page after the last
            EngineLoop.RunFrame();
            Assert.Equal(2, m_List.CurrentPage);
            Assert.Equal(new[] { 4 }, ShownItems());
            Assert.False(m_Right.Enabled);
        }

        [Fact]
        public void ElementsAppendedBeforeTheListStartsGetTheirScissoredShaders()
        {
            AddManager<CGuiManager>();
            AddManager<CLogicManager>();
            StartGuiLogic<ShopLogic>();
            GameObject screen;
            m_List = BuildScreenWith<CGuiList>(out screen);
            // Before the list's first frame: a two-colour sprite and a text whose outline is removed.
            List<Renderer> renderers = new List<Renderer>();
            foreach (string shader in new[] { "dralavia/BlendShader2Colors", "dralavia/TextShaderRemoveOutline" })
            {
                GameObject item = new GameObject(shader);
                renderers.Add(item.AddComponent<MeshRenderer>());
                renderers[renderers.Count - 1].sharedMaterial = new Material(Shader.Find(shader));
                m_List.AppendElement(item.AddComponent<CGuiElement>());
            }
            EngineLoop.RunFrame();
            // Both elements were appended before the list's first frame, yet each has its shader
            // replaced by the Scissored variant of the same name.
            Assert.Equal(new[] { "dralavia/ScissoredBlendShader2Colors", "dralavia/ScissoredTextShaderRemoveOutline" }, renderers.Select(r => r.material.shader.name));
        }

        [Fact]
        public void RemovingTheLastPagesElementsStepsBackAPage()
        {
            BuildShop();
            m_List.SetPage(2);
            // Removing item 4, the only element on page 2, empties that page. After two frames the
            // list is back on page 1, showing items 2 and 3.
            m_List.RemoveElement(m_List.Elements.Last.Value);
            EngineLoop.RunFrames(2);
            Assert.Equal(1, m_List.CurrentPage);
            Assert.Equal(new[] { 2, 3 }, ShownItems());
        }

        [Fact]
        public void RemovingEveryElementOnALaterPageStepsBackWithoutErrors()
        {
            BuildShop();
            m_List.SetPage(2);
            var errors = new List<System.Exception>();
            // Collects any error the logic manager reports while the list updates with its
            // elements removed.
            CLogicManager.Instance.DelegateErrorOccured += _error => errors.Add(_error);
            while (m_List.Elements.Count > 0)
            {
                m_List.RemoveElement(m_List.Elements.Last.Value);
            }
            // Three frames let the list move from page 2 down to page 0 once no elements are left.
            EngineLoop.RunFrames(3);
            Assert.Empty(errors);
            Assert.Equal(0, m_List.CurrentPage);
        }
    }
}
