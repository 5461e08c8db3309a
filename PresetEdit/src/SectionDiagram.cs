/*
 * Shows ten section buttons on a fixed grid and keeps exactly one of them selected. Clicking a
 * button moves the highlight from the old selection to the clicked one, using ctx as the index
 * into buttons, which matches the numbers given at construction. It then calls the supplied
 * delegate, if any, with the new and old indices.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PresetEdit
{
    public class SectionDiagram : Canvas
    {
        private SectionDiagramButton[]       buttons;
        private uint                  nSelection;
        private SectionChangeDelegate cb;

        public delegate void SectionChangeDelegate(uint nNewSection, uint nOldSection);

        public SectionDiagram(uint    nSelection,
                              SectionChangeDelegate    cb)
        {
            // A transparent brush, unlike having no background, lets the canvas itself take mouse
            // input over its empty areas.
            Background = new SolidColorBrush(Colors.Transparent);

            SetValue(Canvas.LeftProperty, 25.0);
            SetValue(Canvas.TopProperty, 38.0);
            Width = 367;
            Height = 215;

            this.nSelection = nSelection;
            this.cb = cb;

            // place buttons on a grid and add them to
            // the display list

            uint    yline1 = 60;
            uint    yline2 = yline1 + 39;
            uint    yline3 = yline2 + 39;
            // Columns step by 53 from x 16, giving 16, 69, 122, 175, 228 and 281; rows are 60, 99
            // and 138. Buttons 4 to 6 share column 175, and buttons 8 and 9 share column 281.
            uint    x = 16;

            buttons = new SectionDiagramButton[10];

            buttons[0] = new SectionDiagramButton(x, yline1, OnClick, 0, false);
            buttons[1] = new SectionDiagramButton(x, yline2, OnClick, 1, false);
            x += 53;
            buttons[2] = new SectionDiagramButton(x, yline2, OnClick, 2, false);
            x += 53;
            buttons[3] = new SectionDiagramButton(x, yline2, OnClick, 3, false);
            x += 53;
            buttons[4] = new SectionDiagramButton(x, yline1, OnClick, 4, false);
            buttons[5] = new SectionDiagramButton(x, yline2, OnClick, 5, false);
            buttons[6] = new SectionDiagramButton(x, yline3, OnClick, 6, false);
            x += 53;
            buttons[7] = new SectionDiagramButton(x, yline2, OnClick, 7, false);
            x += 53;
            buttons[8] = new SectionDiagramButton(x, yline2, OnClick, 8, false);
            buttons[9] = new SectionDiagramButton(x, yline3, OnClick, 9, false);

            // nSelection must be below 10, or this indexing throws.
            buttons[nSelection].Select(true);

            for (uint i=0; i<10; i++)
            {
                Children.Add(buttons[i]);
            }
        }

        // OnClick - causes application to load the dialog for
        // the section that was clicked.

        private void OnClick(SectionDiagramButton    btn,
                             uint                    ctx)
        {
            uint    nPrev = nSelection;

            // Clicking the button that is already selected deselects and reselects it, and cb is
            // still called with equal new and old values.
            buttons[nSelection].Select(false);

            nSelection = ctx;

            buttons[nSelection].Select(true);

            // The new index comes first and the previous one second.
            if (cb != null)
	            cb(ctx, nPrev);
        }
    }
}
