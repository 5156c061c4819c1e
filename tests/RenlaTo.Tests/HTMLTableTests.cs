/*
 * Checks HTMLTable.CreateHTMLTable against exact HTML built from small two-column tables. It
 * covers the argument checks on the page-link count, rows split into screens (tables shown one at
 * a time), page links with an ellipsis, a caller's row method, merged cells that restart on each
 * screen, and header colspans. Every input comes from Table, so each row's name cell is "n" plus
 * its index, which the expected strings rely on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using RenlaTo;
using Xunit;

namespace RenlaTo.Tests
{
    /// <summary>
    /// HTMLTable from a DataTable
    /// </summary>
    public class HTMLTableTests
    {
        /// <summary>
        /// Columns grp and name, one row per entry; a null entry leaves grp empty, which renders as
        /// an empty cell in the expected HTML.
        /// </summary>
        private static DataTable Table(params string[] groups)
        {
            DataTable table = new DataTable();
            table.Columns.Add("grp");
            table.Columns.Add("name");
            for (int i = 0; i < groups.Length; i++)
            {
                table.Rows.Add(groups[i], "n" + i);
            }
            return table;
        }

        /// <summary>
        /// Parameter messages, screens, titles, tr ids, page links and a given row method
        /// </summary>
        [Fact]
        public void PagedTable()
        {
            // Forty rows with empty grp and names n0 to n39.
            DataTable table = Table(new string[40]);
            // With two rows a screen, the last argument is the page-link count: 3 is below the
            // minimum of 5, and 4 is rejected because the count must be odd.
            Assert.Equal("提示:动态表格的页码至少为5", HTMLTable.CreateHTMLTable(table, null, 2, true, 3));
            Assert.Equal("提示:动态表格的页码必须为单数", HTMLTable.CreateHTMLTable(table, null, 2, true, 4));

            // With default arguments the 40 rows make four tables, only the first displayed, and
            // no page-link box is written.
            string html = HTMLTable.CreateHTMLTable(table, null);
            Assert.Equal(4, Regex.Matches(html, "<table id='dyTable").Count);
            Assert.Contains("<table id='dyTable1' class='dyTableClass' style='display:block'><tr id='dyTalbeHeader'><th class='dyTh1'>grp</th><th class='dyTh2'>name</th></tr><tr class='oddTr' id='tr'><td></td><td>n0</td></tr>", html);
            Assert.Contains("</table><table id='dyTable4' class='dyTableClass' style='display:none'><tr id='dyTalbeHeader'>", html);
            Assert.DoesNotContain("pageLinkBox", html);

            // Two rows a screen gives 20 screens. The row method supplies the cells, and naming
            // the name column makes each tr id that row's value plus 'tr'. With nine links
            // allowed, the ten spans are pages 1 to 8, an ellipsis and the last page, 20.
            html = HTMLTable.CreateHTMLTable(table, delegate (DataRow row, object[] paramsList) { return "<td>" + row["name"] + "!</td>"; }, 2, true, 9, true, false, "name");
            Assert.Contains("<tr class='evenTr' id='n1tr'><td>n1!</td></tr></table>", html);
            MatchCollection links = Regex.Matches(html, "<span class='pageLinkSpan'>(.*?)</span>");
            Assert.Equal(10, links.Count);
            Assert.Equal("<a class='numAct' href='javascript:turnToPage(1,9,20);'>1</a>", links[0].Groups[1].Value);
            Assert.Equal("<a class='numNormal' href='javascript:turnToPage(8,9,20);'>[8]</a>", links[7].Groups[1].Value);
            Assert.Equal("...", links[8].Groups[1].Value);
            Assert.EndsWith("[20]</a></span><span class='turnPageSpan' id='nextTurnSpan'><a href='javascript:turnToPage(2,9,20);'>下一页</a></span></div></div>", html);

            // Six rows at two a screen make three pages, fewer than the five links allowed, so no
            // ellipsis appears.
            html = HTMLTable.CreateHTMLTable(Table(new string[6]), null, 2, true, 5, true);
            Assert.Contains("[3]</a></span><span class='turnPageSpan' id='nextTurnSpan'>", html);
            Assert.DoesNotContain("...", html);
        }

        /// <summary>
        /// Merged rows split across screens, and header colspans
        /// </summary>
        [Fact]
        public void MergedRowsAndColspans()
        {
            // Three rows a screen with grp merged: the run of six 'a' rows (n1 to n6) restarts its
            // rowspan on each screen, giving 2, 3 and 1. No header row is written, unlike the call
            // below, whose seventh argument is true.
            string html = HTMLTable.CreateHTMLTable(Table("x", "a", "a", "a", "a", "a", "a", "b"), null, 3, false, 9, false, false, "", new ArrayList { 1 }, "grp");
            Assert.Equal("<div id='dyTableBox'><div id='tableInnerBox'>"
                + "<table id='dyTable1' class='dyTableClass' style='display:block'>"
                + "<tr class='oddTr' id='tr'><td rowspan='1'>x</td><td>n0</td></tr>"
                + "<tr class='evenTr' id='tr'><td rowspan='2'>a</td><td>n1</td></tr>"
                + "<tr class='oddTr' id='tr'><td>n2</td></tr></table>"
                + "<table id='dyTable2' class='dyTableClass' style='display:none'>"
                + "<tr class='evenTr' id='tr'><td rowspan='3'>a</td><td>n3</td></tr>"
                + "<tr class='oddTr' id='tr'><td>n4</td></tr>"
                + "<tr class='evenTr' id='tr'><td>n5</td></tr></table>"
                + "<table id='dyTable3' class='dyTableClass' style='display:none'>"
                + "<tr class='oddTr' id='tr'><td rowspan='1'>a</td><td>n6</td></tr>"
                + "<tr class='evenTr' id='tr'><td rowspan='1'>b</td><td>n7</td></tr></table></div></div>", html);

            // Only adjacent equal values merge; wildcards and nulls are plain values
            html = HTMLTable.CreateHTMLTable(Table("a", "b", "a", null, "c*d"), null, 10, false, 9, false, false, "", new ArrayList { 1 }, "grp");
            Assert.Equal(5, Regex.Matches(html, "<td rowspan='1'>").Count);
            Assert.Contains("<td rowspan='1'>a</td><td>n2</td>", html);

            // Key 2 names the second column, name, whose th gets colspan 3.
            html = HTMLTable.CreateHTMLTable(Table("a"), null, 10, false, 9, false, true, "", null, "", new Dictionary<int, int> { { 2, 3 } });
            Assert.Contains("<tr id='dyTalbeHeader'><th class='dyTh1'>grp</th><th class='dyTh2' colspan='3'>name</th></tr>", html);
        }
    }
}
