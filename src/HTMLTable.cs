/*
 * Renders a DataTable as HTML, split into consecutive tables ("screens") of maxRowNum rows each,
 * with only the first table visible. It can also add a header row per screen, rowspan merging of
 * runs of equal values, and a page-link bar whose links call turnToPage. The overload chain fills
 * in defaults until the full CreateHTMLTable is reached. That method walks the rows once. For each
 * row it first lets CrossRowCalculate update merge counters shared through ref ints, then asks the
 * row delegate (RowHTML by default) for the cells.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Collections;
using System.Net;

namespace RenlaTo
{
    /// <summary>
    /// 根据DataTable动态生成HTML表格的辅助类
    /// </summary>
    public class HTMLTable
    {
        /// <summary>
        /// Signature of a row renderer that returns the inner td markup of one tr. The table
        /// builder calls it with only the row when merging is off. When merging is on, it adds
        /// three extra arguments: the merged column list, the current span and the segment total. A
        /// custom renderer must accept both forms.
        /// </summary>
        public delegate string RowHTMLDelegate(DataRow dr, params object[] paramsList);


        #region 行列公用函数

        /// <summary>
        /// 行列公用函数
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="paramsList">跨行合并列数组,当前跨行数值,跨行总数</param>
        /// <returns></returns>
        public static string RowHTML(DataRow dr, params object[] paramsList)
        {
            // Emits one td per column in column order. The text of every cell, merged or not, is
            // HTML-encoded.
            StringBuilder rowHTMLSB = new StringBuilder();

            for (int i = 0; i < dr.ItemArray.Length; i++)
            {
                // The no-extra-arguments form, used when no merge columns are given, yields plain
                // cells only.
                if (paramsList == null || paramsList.Length == 0)
                {
                    rowHTMLSB.Append("<td>" + WebUtility.HtmlEncode(dr[i].ToString()) + "</td>");
                }
                else
                {
                    //跨行合并单元格参数
                    ArrayList rowCrossColumnIndexList = paramsList[0] as ArrayList;
                    //当前跨行数值
                    int rowSpan = Convert.ToInt32(paramsList[1]);
                    //当前结果集所需跨行总数
                    int rowSpanAllRecord = Convert.ToInt32(paramsList[2]);

                    // The list holds 1-based column numbers, hence i + 1. A span equal to the
                    // segment total marks the segment's first row, which emits the rowspan cell;
                    // later rows omit that column. For a 3-row segment the calls carry (3,3),
                    // (2,3), (1,3): the first gives rowspan='3' and the other two give no cell for
                    // merged columns.
                    if (rowCrossColumnIndexList.Contains(i + 1) && rowSpan == rowSpanAllRecord)
                    {
                        //跨行合并起始行
                        rowHTMLSB.Append("<td rowspan='" + rowSpan + "'>" + WebUtility.HtmlEncode(dr[i].ToString()) + "</td>");
                    }
                    else if (rowCrossColumnIndexList.Contains(i + 1))
                    {
                        //跨行合并非起始行
                    }
                    else
                    {
                        rowHTMLSB.Append("<td>" + WebUtility.HtmlEncode(dr[i].ToString()) + "</td>");
                    }
                }
            }
            return rowHTMLSB.ToString();
        }

        #endregion

        #region 方法

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod)
        {
            // Each shorter overload supplies one default and calls the next. The defaults are 10
            // rows per screen, no page links, 9 page numbers, no turn links, header on, no row id
            // column, no merging and no column spans.
            return CreateHTMLTable(dt, rowMethod, 10);
        }

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <param name="maxRowNum">最多显示记录数 默认是10</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod, int maxRowNum)
        {
            return CreateHTMLTable(dt, rowMethod, maxRowNum, false);
        }

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <param name="maxRowNum">最多显示记录数 默认是10</param>
        /// <param name="needPageLink">是否创建页码按钮 默认不创建</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod, int maxRowNum, bool needPageLink)
        {
            return CreateHTMLTable(dt, rowMethod, maxRowNum, needPageLink, 9);
        }

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <param name="maxRowNum">最多显示记录数 默认是10</param>
        /// <param name="needPageLink">是否创建页码按钮 默认不创建</param>
        /// <param name="maxPageNum">最大页码显示数 默认9</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod, int maxRowNum, bool needPageLink, int maxPageNum)
        {
            return CreateHTMLTable(dt, rowMethod, maxRowNum, needPageLink, maxPageNum, false);
        }

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <param name="maxRowNum">最多显示记录数 默认是10</param>
        /// <param name="needPageLink">是否创建页码按钮 默认不创建</param>
        /// <param name="maxPageNum">最大页码显示数 默认9</param>
        /// <param name="needTurnLink">是否需要上下页按钮</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod, int maxRowNum, bool needPageLink, int maxPageNum, bool needTurnLink)
        {
            return CreateHTMLTable(dt, rowMethod, maxRowNum, needPageLink, maxPageNum, needTurnLink, true);
        }

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <param name="maxRowNum">最多显示记录数 默认是10</param>
        /// <param name="needPageLink">是否创建页码按钮 默认不创建</param>
        /// <param name="maxPageNum">最大页码显示数 默认9</param>
        /// <param name="needTurnLink">是否需要上下页按钮</param>
        /// <param name="needTitle">是否需要显示标题</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod, int maxRowNum, bool needPageLink, int maxPageNum, bool needTurnLink,bool needTitle)
        {
            return CreateHTMLTable(dt, rowMethod, maxRowNum, needPageLink, maxPageNum, needTurnLink, needTitle, "");
        }

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <param name="maxRowNum">最多显示记录数 默认是10</param>
        /// <param name="needPageLink">是否创建页码按钮 默认不创建</param>
        /// <param name="maxPageNum">最大页码显示数 默认9</param>
        /// <param name="needTurnLink">是否需要上下页按钮</param>
        /// <param name="needTitle">是否需要显示标题</param>
        /// <param name="trQueryName">需要查询元素</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod, int maxRowNum, bool needPageLink, int maxPageNum, bool needTurnLink, bool needTitle, string trQueryName)
        {
            return CreateHTMLTable(dt, rowMethod, maxRowNum, needPageLink, maxPageNum, needTurnLink, needTitle, trQueryName, null, "");
        }

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <param name="maxRowNum">最多显示记录数 默认是10,且maxRowNum>1</param>
        /// <param name="needPageLink">是否创建页码按钮 默认不创建</param>
        /// <param name="maxPageNum">最大页码显示数 默认9</param>
        /// <param name="needTurnLink">是否需要上下页按钮</param>
        /// <param name="needTitle">是否需要显示标题</param>
        /// <param name="trQueryName">需要查询元素</param>
        /// <param name="rowCrossColumnIndexList">需要合并单元格的列数组 默认null</param>
        /// <param name="crossQueryName">需要合并查询的列名称 默认空值</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod, int maxRowNum, bool needPageLink, int maxPageNum, bool needTurnLink, bool needTitle, string trQueryName, ArrayList rowCrossColumnIndexList, string crossQueryName)
        {
            return CreateHTMLTable(dt, rowMethod, maxRowNum, needPageLink, maxPageNum, needTurnLink, needTitle, trQueryName, rowCrossColumnIndexList, crossQueryName, null);
        }
        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="dt">创建表格所需要的DataTable</param>
        /// <param name="rowMethod">需要增加的列定制方法</param>
        /// <param name="maxRowNum">最多显示记录数 默认是10,且maxRowNum>1</param>
        /// <param name="needPageLink">是否创建页码按钮 默认不创建</param>
        /// <param name="maxPageNum">最大页码显示数 默认9</param>
        /// <param name="needTurnLink">是否需要上下页按钮</param>
        /// <param name="needTitle">是否需要显示标题</param>
        /// <param name="trQueryName">需要查询元素</param>
        /// <param name="rowCrossColumnIndexList">需要合并单元格的列数组 默认null</param>
        /// <param name="crossQueryName">需要合并查询的列名称 默认空值</param>
        /// <param name="columnDic">需要跨越的列Dic KEY值为要跨越的列 VALUE值为要跨越的行数</param>
        /// <returns string>返回动态表格和跳转按钮的HTML内容</returns>
        public static string CreateHTMLTable(DataTable dt, RowHTMLDelegate rowMethod, int maxRowNum, bool needPageLink, int maxPageNum, bool needTurnLink, bool needTitle, string trQueryName, ArrayList rowCrossColumnIndexList, string crossQueryName, Dictionary<int, int> columnDic)
        {
            //参数验证
            if (needPageLink)
            {
                // Validation runs only when page links are requested. A failed check returns the
                // message text in place of the table markup. The odd-number check runs second, so
                // an even value below 5, such as 4, reports the odd-number message.
                string validates = "";

                if (maxPageNum < 5)
                {
                    validates = "提示:动态表格的页码至少为5";
                }

                if (maxPageNum % 2 == 0)
                {
                    validates = "提示:动态表格的页码必须为单数";
                }
                if (validates != "")
                {
                    return validates;
                }
            }

            // A null renderer falls back to RowHTML.
            if (rowMethod == null) rowMethod = RowHTML;

            // When the loop ends, currentScreenIndex equals the number of tables emitted.
            // setRowSpanNum is the count of rows left on the current screen for merging and is
            // reset to maxRowNum at each screen start. rowSpan, setRowSpanRecord and leftCrossRow
            // carry merge state from row to row through CrossRowCalculate.
            int currentScreenIndex = 1;//当前屏
            // Only the first table gets display:block. Each later table is written with none, so
            // the first screen shows and the rest stay hidden.
            string tableDisplay = "block";
            StringBuilder dyHtmlSB = new StringBuilder();//拼接HTML代码
            int setRowSpanNum = maxPageNum;//每页剩余行数
            int setRowSpanRecord = 0;//记录行合并数总量
            int rowSpan = 0;//当前跨行数值
            int leftCrossRow = 0;//剩余跨行数值
            int thIndex = 0;//标题项序号

            // The box div closed at the end of the row loop is the inner one. The page-link box
            // then sits inside the outer div, which is closed last.
            dyHtmlSB.Append("<div id='dyTableBox'><div id='tableInnerBox'>");

            #region 循环创建最多maxRowNum条记录的动态表格

            // With zero rows no table and no page links are written; the result is only the two
            // wrapper divs.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A new table starts at row 0, maxRowNum, 2*maxRowNum and so on. For example, 25
                // rows with maxRowNum 10 give dyTable1 to dyTable3. maxRowNum must be at least 1,
                // because i % maxRowNum is evaluated from the second row on.
                if (i == 0 || i % maxRowNum == 0)//新增一屏表格或另起一个newRow
                {
                    setRowSpanNum = maxRowNum;//每页剩余行数重置
                    if (i != 0)
                    {
                        dyHtmlSB.Append("</table>");
                        tableDisplay = "none";
                        currentScreenIndex++;//新起一屏
                    }
                    dyHtmlSB.Append("<table id='dyTable" + currentScreenIndex + "' class='dyTableClass' style='display:" + tableDisplay + "'>");
                    //新建标题
                    if (needTitle)
                    {
                        // The header row is repeated at the top of every screen's table; the th
                        // class suffix counts from 1.
                        thIndex = 0;
                        dyHtmlSB.Append("<tr id='dyTalbeHeader'>");
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            thIndex++;
                            // columnDic keys are 1-based column numbers and values become that
                            // header cell's colspan. For example, {2:3} gives the second th
                            // colspan='3'.
                            if (columnDic!=null&&columnDic.Count>0)
                            {
                                if (columnDic.ContainsKey(j+1))
                                {
                                    dyHtmlSB.Append("<th class='dyTh"+thIndex+"' colspan='"+columnDic[j+1]+"'>" + WebUtility.HtmlEncode(dt.Columns[j].ColumnName) + "</th>");  
                                }
                                else
                                {
                                    dyHtmlSB.Append("<th class='dyTh"+thIndex+"'>" + WebUtility.HtmlEncode(dt.Columns[j].ColumnName) + "</th>");
                                }
                            }
                            else
                            {
                                dyHtmlSB.Append("<th class='dyTh"+thIndex+"'>" + WebUtility.HtmlEncode(dt.Columns[j].ColumnName) + "</th>");
                            }
                        }
                        dyHtmlSB.Append("</tr>");
                    }
                }

                #region 生成合并行代码

                // The calculation runs before the row is rendered, so rowSpan and setRowSpanRecord
                // already describe this row when they are passed to the renderer.
                if (rowCrossColumnIndexList != null && rowCrossColumnIndexList.Count > 0)
                    CrossRowCalculate(ref rowSpan, ref setRowSpanRecord, ref leftCrossRow, ref setRowSpanNum, dt, i, crossQueryName, maxRowNum);

                #endregion

                string trQueryValue = "";
                // The tr id is the encoded value of the named column followed by "tr"; with an
                // empty name every id is just "tr".
                if (trQueryName != "") trQueryValue = WebUtility.HtmlEncode(dt.Rows[i][trQueryName].ToString());

                // Parity is counted from 1, so the first row (i = 0) gets oddTr.
                if ((i + 1) % 2 == 1)//生成新行
                {
                    dyHtmlSB.Append("<tr class='oddTr' id='" + trQueryValue + "tr'>");
                }
                else
                {
                    dyHtmlSB.Append("<tr class='evenTr' id='" + trQueryValue + "tr'>");
                }

                if (rowCrossColumnIndexList == null || rowCrossColumnIndexList.Count <= 0)
                    dyHtmlSB.Append(rowMethod(dt.Rows[i]));
                else
                {
                    // The three merge values follow RowHTML's parameter order. Afterwards the span
                    // and the rows left on the screen each drop by one, and CrossRowCalculate
                    // reads both on the next row.
                    dyHtmlSB.Append(rowMethod(dt.Rows[i], rowCrossColumnIndexList, rowSpan, setRowSpanRecord));
                    rowSpan--;
                    setRowSpanNum--;
                }

                dyHtmlSB.Append("</tr>");

                //新开一屏时收尾
                if (i == dt.Rows.Count - 1)
                {
                    // The last row closes the final table; earlier tables are closed when the next
                    // one opens.
                    dyHtmlSB.Append("</table>");
                }
            }

            #endregion

            dyHtmlSB.Append("</div>");//dyTableBox结束

            #region 页码导航区代码生成

            // The page bar appears only when there is more than one screen.
            if (needPageLink && currentScreenIndex > 1)
            {
                dyHtmlSB.Append("<div id='pageLinkBox'>");

                //生成页码代码
                for (int i = 1; i <= currentScreenIndex; i++)
                {
                    // When the screen count is at most maxPageNum, every page number is shown.
                    // Otherwise pages 1 to maxPageNum-1 are listed, and the else branch adds an
                    // ellipsis plus the last page and stops. For example, 12 screens with
                    // maxPageNum 9 give [1] to [8], ..., [12].
                    if (i < maxPageNum || currentScreenIndex == maxPageNum)
                    {
                        if (i == 1)
                        {
                            // Page 1 gets the numAct class and no brackets, matching the first
                            // screen being the visible one. Every link passes turnToPage the
                            // target page, maxPageNum and the total screen count.
                            dyHtmlSB.Append("<span class='pageLinkSpan'><a class='numAct' href='javascript:turnToPage(" + i + "," + maxPageNum + "," + currentScreenIndex + ");'>" + i + "</a></span>");
                        }
                        else
                        {
                            dyHtmlSB.Append("<span class='pageLinkSpan'><a class='numNormal' href='javascript:turnToPage(" + i + "," + maxPageNum + "," + currentScreenIndex + ");'>[" + i + "]</a></span>");
                        }

                        if (needTurnLink && i == currentScreenIndex)
                        {
                            // The next-page link targets 2 because screen 1 is the one shown
                            // first; it is written once, after the last number.
                            dyHtmlSB.Append("<span class='turnPageSpan' id='nextTurnSpan'><a href='javascript:turnToPage(" + 2 + "," + maxPageNum + "," + currentScreenIndex + ");'>下一页</a></span>");
                        }
                    }
                    else
                    {
                        // The last-page link and the optional next link are written here, then
                        // break ends the loop.
                        dyHtmlSB.Append("<span class='pageLinkSpan'>...</span><span class='pageLinkSpan'><a class='numNormal' href='javascript:turnToPage(" + currentScreenIndex + "," + maxPageNum + "," + currentScreenIndex + ");'>[" + currentScreenIndex + "]</a></span>");
                        if (needTurnLink)
                        {
                            dyHtmlSB.Append("<span class='turnPageSpan' id='nextTurnSpan'><a href='javascript:turnToPage(" + 2 + "," + maxPageNum + "," + currentScreenIndex + ");'>下一页</a></span>");
                        }
                        break;
                    }
                }

                dyHtmlSB.Append("</div>");
            }
            #endregion

            dyHtmlSB.Append("</div>");//整体功能结束

            return dyHtmlSB.ToString();
        }

        /// <summary>
        /// 表格行合并单个项的计算方法
        /// </summary>
        /// <param name="rowSpan">行合并数</param>
        /// <param name="leftCrossRow">剩余跨行数</param>
        /// <param name="leftRow">剩余跨行数量</param>
        /// <param name="dt">DataTable所在集合</param>
        /// <param name="rowSpanAllRecord">需要使用行集合查询的一组总数量</param>
        /// <param name="currentIndex">当前循环项目总数</param>
        /// <param name="crossQueryName">需要查询的列名称</param>
        /// <param name="maxRowNum">每行集合可显示总数</param>
        private static void CrossRowCalculate(ref int rowSpan, ref int rowSpanAllRecord, ref int leftCrossRow, ref int leftRow, DataTable dt,int currentIndex,string crossQueryName,int maxRowNum)
        {
            // Shared state: rowSpan is the rows left in the current merged segment and
            // rowSpanAllRecord is that segment's full length. leftCrossRow holds group rows
            // deferred to later screens, and leftRow is the rows left on this screen. A new group
            // is measured only when the segment and any carried remainder are both used up.
            if (rowSpan == 0 && leftCrossRow == 0)//新建一组合并行
            {
                // The group is the run of adjacent rows that hold the same value as this one.
                int endIndex = currentIndex + 1;
                while (endIndex < dt.Rows.Count && dt.Rows[endIndex][crossQueryName].ToString() == dt.Rows[currentIndex][crossQueryName].ToString()) endIndex++;
                // The count includes the current row, so a value with no equal neighbour gives a
                // span of 1.
                rowSpan = endIndex - currentIndex;
                rowSpanAllRecord = rowSpan;
            }
            // A group longer than the screen's remaining rows is cut. For example, with maxRowNum
            // 4 and six equal rows starting at row 0, 6 > 4, so 2 rows are carried and rows 0 to 3
            // render as one rowspan='4' segment.
            if (rowSpan > leftRow)//若当前总数大于剩余总数,则合分分解总数.
            {
                leftCrossRow = rowSpan - leftRow;//需要合并的量
                rowSpanAllRecord = leftRow;//设置合并的总数量以剩余总数量为准
                rowSpan = leftRow;//需要合并的量

            }
            // This continues a carried group on a new screen. In the same example, row 4 finds
            // span 0 and 2 carried, which gives a rowspan='2' segment. A remainder longer than a
            // screen is taken maxRowNum rows at a time.
            if (rowSpan == 0 && leftCrossRow != 0)//若不需要新建一组合并行,则将所余部分继续分解
            {
                if (leftCrossRow > maxRowNum)
                {
                    rowSpanAllRecord = rowSpan = maxRowNum;
                    leftCrossRow = leftCrossRow - maxRowNum;
                }
                else
                {
                    rowSpanAllRecord = leftCrossRow;
                    rowSpan = leftCrossRow;
                    leftCrossRow = 0;
                }
            }
        }
        #endregion
    }
}
