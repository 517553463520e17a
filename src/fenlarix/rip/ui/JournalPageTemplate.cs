/*
 * Describes a journal page as six sections in three rows by two columns. They are given both as a
 * flat list from top left to bottom right and as a [row, column] grid, along with the grid's
 * column and row counts.
 */
using UnityEngine;
using UnityEngine.UI;


namespace fenlarix.rip.ui
{
  public sealed class JournalPageTemplate
  {
    public PageSection[] PageSectionList = new PageSection[] {
        PageSection.TopLeft, PageSection.TopRight,
        PageSection.MiddleLeft, PageSection.MiddleRight,
        PageSection.BottomLeft, PageSection.BottomRight };

    // Where you access: [row number, column number], index starting at 0 from top left
    public PageSection[,] PageSectionArray2D = new PageSection[,] {
        { PageSection.TopLeft, PageSection.TopRight },
        { PageSection.MiddleLeft, PageSection.MiddleRight },
        { PageSection.BottomLeft, PageSection.BottomRight } };

    /// <summary>
    /// Matches the grid's dimensions: 2 columns per row and 3 rows, the six entries of
    /// PageSectionList.
    /// </summary>
    private const int HORIZONTAL_CELLS = 2;
    private const int VERTICAL_CELLS = 3;

    public int HorizontalCells {
      get { return HORIZONTAL_CELLS; }
    }

    public int VerticalCells {
      get { return VERTICAL_CELLS; }
    }
  }
}
