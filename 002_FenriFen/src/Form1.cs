/*
 * Evaluates small infix equations whose operands are numbers, S and M variables and P plot traces,
 * and holds the number parsers and the transfer cursor for the main form. TokenEquation splits the
 * text into comma-separated tokens, InFixToRpn reorders them into postfix, and SolveXyRpn folds
 * them into a cXyList that is a single Value or a run of x/y points. XyListMath combines two
 * operands, using MergeXyList and InterpolateY when both are lists. The parse and convert helpers
 * return 0 or false instead of throwing. FirstCat and the Next methods move a shared Mff3Cat,
 * Mff3Var, Mff3Trace and Mff3Point cursor, and GetXferSel steps it through the categories in order
 * until it lands on an item that exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.Threading;

namespace FenriFen {
   public partial class Form1 : Form {


      /// <summary>
      /// MergeXyList stops at MAX_XY_COUNT - 1 points, so a merged list holds at most 99 x values.
      /// </summary>
      public const int MAX_XY_COUNT	          = 100;   // calculated variables

      /// <summary>
      /// GetXferSel checks these codes in rising order and relies on NextCat adding 1, so the
      /// numbers must stay consecutive and in transfer order.
      /// </summary>
      private const int MFF3_NONE              = 0;     // start transfer file for saving
      private const int MFF3_SETTINGS_VAR      = 1;     // CatNumber, menu variables
      private const int MFF3_TABLE_AXIS        = 2;     // Table X-Axis variable
      private const int MFF3_TABLE_VAR  	      = 3;     // Table variable data
      private const int MFF3_PLOT_VAR    	   = 4;     // Plot data
      private const int MFF3_NOTES_VAR	        = 5;     // Notes Screen data
      private const int MFF3_END        	      = 6;     // End transfer mode
      private const int MFF3_DONE              = 7;

      public const int MaxBallVarList         = 100;

      public SplashForm SplashScreen;

      const int MaxGageScreens                = 20;

      const int MAX_GAGE		               = 128;

      const int MAX_MONITOR	                  = 100;

      const int MaxMenus                      = 100;
      public const int MaxSetVarList          = 1000;

      const int MaxNotes                      = 100;
      public const int MaxNotesVarList        = 100;

      const int MaxPlots                      = 32;
      const int MaxTraces                     = 32;
      const int MAX_POINTS                    = 32;
      public const int MaxPlotVarList         = 100;

      public const int MaxGridVarList         = 100;

      const int MaxTables                     = 100;
      public const int MaxTableVarList        = 100;

      const int MAX_GUI_CNT                   = 1024;

      public const int MaxLimitsList          = 100;

      public const int MaxUnitsList           = 100;

      public const int MaxTextList            = 200;

      public const int MaxEnableList          = 300;

      /// <summary>
      /// Same 0 to 7 sequence as the MFF3 codes, under separate names.
      /// </summary>
      private const int MFF2_NONE             = 0;
      private const int MFF2_SETTINGS         = 1;
      private const int MFF2_TABLE_AXIS       = 2;
      private const int MFF2_TABLE_DATA       = 3;
      private const int MFF2_PLOT             = 4;
      private const int MFF2_NOTES            = 5;
      private const int MFF2_END              = 6;
      private const int MFF2_DONE             = 7;

      private const int MAX_ALERT_LIST        = 100;

      public const int MaxHelpVarList         = 1000;

      public const int MaxMonitorList         = 100;

      public bool ExitFlag;
      public bool MonReq = true;
      public bool DefaultReq;
      public bool RequestExit;
      public bool OpenAfterDisconnect;
      public bool xfer_xmt_after_mff;
      public static Form1.PromptMessage MessageDone;

      public static Font OrigFont;
      public static Font SizedFont;

      public static Image BackImage;
      public static Image BezelImage;
      public static Image SqBezelImage;
      public static Image NeedleImage;
      public static Image LogoImage;
      public static Image DlgBackImage;
      public static Image DlgUpGrade;
      public static Image DlgConnect;
      public static Image LedOffImage;
      public static Image LedOnImage;

      public DateTime ButtonTime = DateTime.Now;

      public bool ReqSendLoadEnable;
      public bool MessageTimerEnable;
      public DateTime MessageTime = DateTime.Now;

      public static DAQForm daqform;
      public static TermForm msdterm;

      private Thread portlist_thread;
      public bool monitor_exit;
      public Thread monitor_thread = null;

      public Thread send_thread = null;

      private MySerialPort sp = null;

      private ConnectForm connect_form = null;
      private bool mff_active = false;
      private int portlist_count = 0;

      private System.Windows.Forms.Timer lp_timer;

      List<Recording> recording_list;
      private uint daq_free_space;

      private XferFileForm xfer_file_form;
      private FileStream xfer_file_fs = null;
      private FilePropForm xfer_file_prop;

      private List<string> old_recording_list;
      public static ToolTip toolTip1;

      private bool show_file_prop_form = false;

      private int monitor_reqs = 0;
      private int monitor_rcv_idle = 0;

      bool delete_yestoall = false;
      bool BlinkDisconnect;
      public static Icon IxmetorIcon;

      uint TenthSec = 0;
      uint OneSec   = 0;
      uint TenSec   = 0;

      bool BrickedFirst;
      int RetryGuiListCnt;
      int RetryNoProgress;
      int RetryGuiReqCnt;

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.ImageList imageList1;
      public MySerialPort serialPort1;

      private int OldIndex = -1;
      private int GageHundMs;
      private cMenuScreen[] MenuScnList = new cMenuScreen[MaxMenus];
      private int ActiveMenus = 0;
      private bool SettingDelayEnable = false;
      private DateTime SettingButtonTime = DateTime.Now;
      public static System.Windows.Forms.DataGridViewButtonCell GridButtonBox;
      public cMonScreen MonScreen = null;
      private cNotesScreen[] NotesScnList = new cNotesScreen[MaxNotes];
      private int ActiveNotes = 0;
      private static cPlotScreen[] PlotScnList = new cPlotScreen[MaxPlots];
      public static cTableScreen[] TableScnList = new cTableScreen[MaxTables];
      private int ActiveTables = 0;
      public static System.Windows.Forms.Label MessageDisplay;
      public ConnectDialog ConnectBox = null;
      public ProdUpgrade UpGradeBox = null;
      public cMffOne MffOne = null;
      private DateTime SeqTime = DateTime.Now;
      private int AlertListCnt = 0;
      private int HexError = 0;
      public int LineCount = 0;
      private cGageTabCtl TabCtlGages;
      private System.Windows.Forms.TabPage MinorMonitor;
      public static cTabCtl TabCtlTop;
      public static SplitBar splitContainerTop;
      private System.Windows.Forms.MenuStrip menuStrip1;
      private System.Windows.Forms.StatusStrip BottomStatusBar;
      private System.Windows.Forms.ToolStripMenuItem FileMenuItem;
      private System.Windows.Forms.ToolStripMenuItem OpenMenuItem;
      private System.Windows.Forms.ToolStripMenuItem SaveMenuItem;
      private System.Windows.Forms.ToolStripMenuItem SaveAsMenuItem;
      private System.Windows.Forms.ToolStripMenuItem FileSendToMenuItem;
      private static System.Windows.Forms.ToolStripMenuItem ImportMenuItem;
      private static System.Windows.Forms.ToolStripMenuItem ExportMenuItem;
      private System.Windows.Forms.ToolStripMenuItem ExitMenuItem;
      private System.Windows.Forms.ToolStripMenuItem ViewMenuItem;
      private System.Windows.Forms.ToolStripMenuItem DataAcqMenuItem;
      private System.Windows.Forms.ToolStripMenuItem HelpToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem HelpMenuItem;
      private System.Windows.Forms.ToolStripMenuItem ProductHelpMenuItem;
      private System.Windows.Forms.ToolStripMenuItem BrowseHelpMenuItem;
      private System.Windows.Forms.ToolStripMenuItem AboutMenuItem;
      public static System.Windows.Forms.ToolStripStatusLabel BottomLeftLabel;
      public System.Windows.Forms.ToolStripStatusLabel BottomConnectLabel;
      public System.Windows.Forms.ToolStripButton BottomAlertButton;
      public System.Windows.Forms.ToolStripStatusLabel BottomRightLabel;
      public System.Windows.Forms.ToolTip BottomToolTip;
      private System.Windows.Forms.ToolStripMenuItem CommMenuItem;
      private System.Windows.Forms.ToolStripMenuItem DisconnectMenuItem;
      private System.Windows.Forms.ToolStripMenuItem ConnectMenuItem;
      private System.Windows.Forms.ToolStripMenuItem TransferMenuItem;
      private System.Windows.Forms.ToolStripMenuItem FontNameMenuItem;
      private System.Windows.Forms.ToolStripMenuItem FontSizeMenuItem;
      private System.Windows.Forms.ToolStripMenuItem UnitsMenuItem;
      private System.Windows.Forms.ToolStripMenuItem MetricMenuItem;
      private System.Windows.Forms.ToolStripMenuItem EnglishMenuItem;
      private System.Windows.Forms.ToolStripMenuItem SendToMenuItem;
      private System.Windows.Forms.ToolStripMenuItem LoadFromMenuItem;
      private System.Windows.Forms.ToolStripMenuItem CompareMenuItem;
      private System.Windows.Forms.ToolStripMenuItem LargestTextMenuItem;
      private System.Windows.Forms.ToolStripMenuItem LargerTextMenuItem;
      private System.Windows.Forms.ToolStripMenuItem MediumTextMenuItem;
      private System.Windows.Forms.ToolStripMenuItem SmallerTextMenuItem;
      private System.Windows.Forms.ToolStripMenuItem SmallestTextMenuItem;
      private System.Windows.Forms.ToolStripMenuItem AlertMenuItem;
      private System.Windows.Forms.ToolStripMenuItem DefaultViewMenuItem;
      private System.Windows.Forms.ToolStrip TopToolStrip;
      private System.Windows.Forms.ToolStripButton SendToButtonIcon;
      private System.Windows.Forms.ToolStripButton LoadFromButtonIcon;
      private System.Windows.Forms.ToolStripMenuItem FileUpgradeProductMenuItem;
      private System.Windows.Forms.ToolStripMenuItem WebUpgradeProductMenuItem;
      private System.Windows.Forms.ToolStripMenuItem RecMenuItem;
      private System.Windows.Forms.ToolStripMenuItem SelriRixMenuItem;
      private System.Windows.Forms.ToolStripButton ConnectButtonIcon;
      private System.Windows.Forms.ToolStripButton DisconnectButtonIcon;
      private System.Windows.Forms.ToolStripButton OpenFileButtonIcon;
      private System.Windows.Forms.ToolStripButton SaveFileButtonIcon;
      private System.Windows.Forms.ToolStripButton RecordingsButtonIcon;
      private System.Windows.Forms.ToolStripButton HelpButtonIcon;
      private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
      private System.Windows.Forms.ToolStripMenuItem defaultMenuItem;
      private System.Windows.Forms.ToolStripMenuItem dAQToolStripMenuItem;
      private System.Windows.Forms.ToolStripMenuItem mSDTermToolStripMenuItem;
      public static System.Windows.Forms.ToolStripMenuItem copyMenuItem;
      public static System.Windows.Forms.ToolStripMenuItem pasteMenuItem;
      private AlertForm AlertBox = null;
      private ReportForm ReportBox = null;
      private int OldToolTipX = -1;

      #region mff_helper_functions

      /// <summary>
      /// Full pipeline for one equation: tokenize and reorder into TokenOut, then evaluate the
      /// first TokenCnt entries. An empty or invalid equation gives the empty cXyList that
      /// SolveXyRpn starts with.
      /// </summary>
      public static cXyList CalcVarMath(string strVarMath) {
         string[] TokenOut = new string[64];
         int TokenCnt;

         TokenCnt = InFixToRpn(strVarMath, TokenOut);

         return SolveXyRpn(TokenOut, TokenCnt);
      }

      /// <summary>
      /// Turns one operand token into a cXyList: S, M and numeric tokens fill only Value and leave
      /// the list with no points, while P tokens return trace data. A token starting with any other
      /// character returns the new list unchanged.
      /// </summary>
      public static cXyList GetTokenXyList(string strToken) {
         int VarIndex = 0;
         int BracketValue = 0;

         cXyList ListA = new cXyList();

         int strLen = strToken.Length;
         if (strLen > 0) {
            char TypeChar = strToken[0];
            if (TypeChar == 'S') {
               // Only 'P' tokens have their bracket cut off, so for a token such as "S2[3]"
               // DecodePrefixCode tries to parse "2[3]", which fails and gives index 0.
               VarIndex = DecodePrefixCode(strToken, "S");
               ListA.Value = GetMenuVarData(VarIndex);
            }
            if (TypeChar == 'M') {
               VarIndex = DecodePrefixCode(strToken, "M");
               // M indexes are 1-based in the equation text, so "M1" reads monitor entry 0.
               ListA.Value = GetMonRawData(VarIndex - 1);
            }
            if (TypeChar >= '0' && TypeChar <= '9') {
               ListA.Value = StrUsToDouble(strToken);
            }
            if (TypeChar == 'P') {
               // A 'P' token without a bracket selects trace 0, which gives an empty list.
               int Index = strToken.IndexOf('[');
               // "P4[2]" becomes "P4" for the plot index, while DecodeBracket reads the 2 from the
               // full token.
               string strEx = (Index < 0) ? strToken : strToken.Substring(0, Index);
               VarIndex = DecodePrefixCode(strEx, "P");
               BracketValue = DecodeBracket(strToken);
               ListA = GetPlotTraceData(VarIndex, BracketValue);
            }
         }
         return ListA;
      }

      /// <summary>
      /// Shows the points as "x,y;" pairs in a message box; Value is not shown, so a scalar list
      /// shows "XyList=" alone.
      /// </summary>
      public static void ShowXyList(cXyList XyList) {
         string strTmp = "";
         for (int jj = 0; jj < XyList.XyCount; jj++) {
            strTmp = strTmp + XyList.xData[jj].ToString() + "," + XyList.yData[jj].ToString() + ";";
         }
         MessageBox.Show("XyList=" + strTmp);
      }

      /// <summary>
      /// Scalar-only version of GetTokenXyList: it handles S, M and numeric tokens, and P tokens or
      /// any other prefix give 0.
      /// </summary>
      public static double GetTokenValue(string strToken) {
         int VarIndex = 0;
         double Data = 0;

         int strLen = strToken.Length;
         if (strLen > 0) {
            char TypeChar = strToken[0];
            if (TypeChar == 'S') {
               VarIndex = DecodePrefixCode(strToken, "S");
               Data = GetMenuVarData(VarIndex);
            }
            if (TypeChar == 'M') {
               VarIndex = DecodePrefixCode(strToken, "M");
               Data = GetMonRawData(VarIndex - 1);
            }
            if (TypeChar >= '0' && TypeChar <= '9') {
               Data = StrUsToDouble(strToken);
            }
         }
         return Data;
      }

      /// <summary>
      /// Reorders the tokens into postfix in TokenOut and returns how many it wrote. Parentheses
      /// are never written out; they only group the operators inside them.
      /// </summary>
      public static int InFixToRpn(string strIn, string[] TokenOut) {
         // Both this stack and the caller's TokenOut hold 64 entries, which bounds the length of
         // an equation.
         string[] OperatorStack = new string[64];
         int iosp = 0;
         int iOut = 0;
         string token = "";
         string stackTop;
         string strEqn;

         strEqn = TokenEquation(strIn);
         foreach (string t in strEqn.Split(',')) {
            token = t;    //for convenience we will use a single string variable for the conversion (token)
            if (OperandLen(token) > 0) {
               TokenOut[iOut++] = token;    //if the token is an operand, pass it directly to output equation
            }
            if (OperatorLen(token) > 0) {    //otherwise if the token is an operator
               // Only one operator is popped before the new one is pushed, and operators have no
               // precedence, so evaluation runs left to right: "S1+S2*3" becomes S1,S2,+,3,* which
               // is (S1+S2)*3.
               if (iosp > 0) {
                  stackTop = OperatorStack[iosp - 1];    //and if there are operators on the stack
                  if (OperatorLen(stackTop) > 0) {             //if the top of the stack is an operator
                     TokenOut[iOut++] = stackTop;       //pass it on to the output equation
                     iosp--;
                  }
               }
               OperatorStack[iosp++] = token;      //then regardless, push the operator token onto the stack
            }
            if (LeftParaLen(token) > 0) {    //if it is a left parenthesis
               OperatorStack[iosp++] = token;      //simply push it on the stack as a marker for the matching right parenthesis
            }
            // Pops back to the matching '(' and discards it; a ')' with no matching '(' empties
            // the whole stack to the output.
            if (RightParaLen(token) > 0) {   //but if it is a right parenthesis
               while (iosp > 0) {
                  iosp--;
                  stackTop = OperatorStack[iosp];         //loop while we are popping the operators off the stack
                  if (LeftParaLen(stackTop) > 0) {    //if we find the left parentheses marker we pushed earlier
                     break;                           //we have found the parenthesis-enclosed equational term
                  } else {
                     TokenOut[iOut++] = stackTop;     //otherwise, pass the operator on to the output
                  }
               }
            }
         }
         // Unclosed '(' markers left on the stack are dropped here, and only operators are
         // written.
         while (iosp > 0) {                     //if there are any operators left on the stack
            iosp--;
            stackTop = OperatorStack[iosp];
            if (OperatorLen(stackTop) > 0) {          //pop them from the stack and pass them in order (it's a stack) to the output
               TokenOut[iOut++] = stackTop;
            }
         }

         return iOut;
      }

      /// <summary>
      /// Evaluates the postfix tokens on an operand stack and returns the bottom slot.
      /// </summary>
      public static cXyList SolveXyRpn(string[] strRpn, int RpnLen) {
         cXyList[] OperandStack = new cXyList[64];
         // Pre-filled so that an empty token list returns an empty cXyList instead of null.
         OperandStack[0] = new cXyList();
         int iosp = 0;
         string token = "";

         for (int i = 0; i < RpnLen; i++) {
            token = strRpn[i];
            if (OperandLen(token) > 0) {
               OperandStack[iosp++] = GetTokenXyList(token);
            }
            if (OperatorLen(token) > 0) {
               // An operator that finds fewer than two operands is skipped and leaves the stack
               // unchanged.
               if (iosp >= 2) {
                  cXyList ArgB = OperandStack[--iosp];
                  cXyList ArgA = OperandStack[--iosp];
                  cXyList ArgC = XyListMath(ArgA, ArgB, token);
                  OperandStack[iosp++] = ArgC;
               }
            }
         }
         // For a well-formed equation the one remaining result is in slot 0; if extra operands are
         // left over, slot 0 holds the first of them.
         return OperandStack[0];
      }

      /// <summary>
      /// Picks a case by which arguments carry points: two scalars combine Value, a list and a
      /// scalar apply the scalar to each y and keep the x values, and two lists are merged. In the
      /// list cases Value is left at its default.
      /// </summary>
      public static cXyList XyListMath(cXyList ArgA, cXyList ArgB, string strMathOp) {
         cXyList ArgC = new cXyList();
         if (ArgA.XyCount == 0 && ArgB.XyCount == 0) {
            ArgC.Value = DataMath(ArgA.Value, ArgB.Value, strMathOp);
         }
         if (ArgA.XyCount > 0 && ArgB.XyCount == 0) {
            for (int ii = 0; ii < ArgA.XyCount; ii++) {
               ArgC.xData[ii] = ArgA.xData[ii];
               ArgC.yData[ii] = DataMath(ArgA.yData[ii], ArgB.Value, strMathOp);
            }
            ArgC.XyCount = ArgA.XyCount;
         }
         if (ArgA.XyCount == 0 && ArgB.XyCount > 0) {
            for (int ii = 0; ii < ArgB.XyCount; ii++) {
               ArgC.xData[ii] = ArgB.xData[ii];
               ArgC.yData[ii] = DataMath(ArgA.Value, ArgB.yData[ii], strMathOp);
            }
            ArgC.XyCount = ArgB.XyCount;
         }
         // Example with '+': A = (0,0),(10,10) and B = (5,2) merge to x 0,5,10; A reads 0,5,10 and
         // B clamps to 2 at every x, giving (0,2),(5,7),(10,12).
         if (ArgA.XyCount > 0 && ArgB.XyCount > 0) {
            ArgC = MergeXyList(ArgA, ArgB);
            for (int ii = 0; ii < ArgC.XyCount; ii++) {
               double xData = ArgC.xData[ii];
               double DataA = InterpolateY(ArgA, xData);
               double DataB = InterpolateY(ArgB, xData);
               ArgC.yData[ii] = DataMath(DataA, DataB, strMathOp);
            }
         }
         return ArgC;
      }

      /// <summary>
      /// Only the first character of the operator is used; any other character leaves the result at
      /// 0.
      /// </summary>
      public static double DataMath(double DataA, double DataB, string strMathOp) {
         double DataC = 0;
         if (strMathOp.Length > 0) {
            try {
               int opcode = strMathOp[0];
               switch (opcode) {
                  case '+':
                     DataC = (DataA + DataB);
                     break;
                  case '-':
                     DataC = (DataA - DataB);
                     break;
                  case '*':
                     DataC = (DataA * DataB);
                     break;
                  case '/':
                     // Division by zero gives 0 instead of infinity or NaN.
                     if (DataB != 0) {
                        DataC = (DataA / DataB);
                     }
                     break;
                  case '>':
                     if (DataA > DataB) DataC = 1;
                     break;
                  case '<':
                     if (DataA < DataB) DataC = 1;
                     break;
                  // '|' and '&' treat any value above 0 as true and give 1 or 0, so 0.5 & 2 gives
                  // 1 and -1 | 0 gives 0.
                  case '|':
                     if (DataA > 0 || DataB > 0) DataC = 1;
                     break;
                  case '&':
                     if (DataA > 0 && DataB > 0) DataC = 1;
                     break;
                  case '=':
                     if (DataA == DataB) DataC = 1;
                     break;
               }
            }
            catch (Exception ex) {
               MessageBox.Show(ex.Message);
            }
         }
         return DataC;
      }

      /// <summary>
      /// Expects xData ascending. An x before the first point or after the last takes that end's y,
      /// an exact match takes its y, and anything else is linear between the two points around it.
      /// An empty list gives 0.
      /// </summary>
      public static double InterpolateY(cXyList ArgA, double xData) {
         double yData = 0;
         if (ArgA.XyCount > 0) {
            if (xData <= ArgA.xData[0]) {
               yData = ArgA.yData[0];
            } else {
               int last = ArgA.XyCount - 1;
               if (xData >= ArgA.xData[last]) {
                  yData = ArgA.yData[last];
               } else {
                  double LastX = 0;
                  double LastY = 0;
                  double ThisX = 0;
                  double ThisY = 0;
                  for (int ii = 0; ii < ArgA.XyCount; ii++) {
                     LastX = ThisX;
                     LastY = ThisY;
                     ThisX = ArgA.xData[ii];
                     ThisY = ArgA.yData[ii];
                     if (ThisX == xData) {
                        yData = ThisY;
                        break;
                     }
                     if (ThisX > xData) {
                        // For points (0,0) and (10,10) at x = 5: (5 - 0) * (10 - 0) / (10 - 0) =
                        // 5, plus LastY 0 gives 5.
                        yData = ((xData - LastX) * (ThisY - LastY)) / (ThisX - LastX);
                        yData += LastY;
                        break;
                     }
                  }
               }
            }
         }
         return yData;
      }

      /// <summary>
      /// Merges the two ascending x sequences into one sorted sequence and fills only xData and
      /// XyCount; the caller computes the y values.
      /// </summary>
      public static cXyList MergeXyList(cXyList ArgA, cXyList ArgB) {
         int indexA = 0;
         int indexB = 0;
         int indexC = 0;
         double dataA;
         double dataB;

         cXyList ArgC = new cXyList();

         // Caps the output at MAX_XY_COUNT - 1 points; anything past that is dropped.
         while (indexC < (MAX_XY_COUNT - 1)) {
            if ((indexA < ArgA.XyCount) && (indexB < ArgB.XyCount)) {
               dataA = ArgA.xData[indexA];
               dataB = ArgB.xData[indexB];
               // An x present in both lists is written once and both indexes move on, so A x 0,10
               // and B x 5,10 merge to 0,5,10.
               if (dataA == dataB) {
                  ArgC.xData[indexC++] = ArgA.xData[indexA++];
                  indexB++;
               } else {
                  if (dataA < dataB) {
                     ArgC.xData[indexC++] = ArgA.xData[indexA++];
                  } else {
                     if (dataA > dataB) {
                        ArgC.xData[indexC++] = ArgB.xData[indexB++];
                     } else {
                        ArgC.xData[indexC++] = ArgA.xData[indexA++];
                     }
                  }
               }
            } else {
               // Once one list runs out, the rest of the other is copied unchanged.
               if (indexA < ArgA.XyCount) {
                  ArgC.xData[indexC++] = ArgA.xData[indexA++];
               } else {
                  if (indexB < ArgB.XyCount) {
                     ArgC.xData[indexC++] = ArgB.xData[indexB++];
                  } else {
                     break;
                  }
               }
            }
         }
         ArgC.XyCount = indexC;
         return ArgC;
      }

      /// <summary>
      /// Splits an equation into comma-joined tokens, so "S3+(M2*2)" becomes "S3,+,(,M2,*,2,)".
      /// Spaces and unknown characters do not form tokens.
      /// </summary>
      public static string TokenEquation(string strIn) {
         string strTmp = "";
         string strEq = strIn;
         while (strEq.Length > 0) {
            int tokenlen = NextTokenLength(strEq);
            if (tokenlen > 0) {
               if (strTmp.Length > 0) {
                  strTmp += ",";
               }
               strTmp += strEq.Substring(0, tokenlen);
               strEq = strEq.Substring(tokenlen);
            } else {
               MessageBox.Show("Invalid Equation " + strIn);
               break;
            }
         }
         return strTmp;
      }

      /// <summary>
      /// Operators are tried before operands, so a leading '-' is always an operator and "-2" gives
      /// the tokens "-" and "2".
      /// </summary>
      public static int NextTokenLength(string strIn) {
         int tlen;
         tlen = 0;
         if (tlen == 0) {
            tlen = OperatorLen(strIn);
         }
         if (tlen == 0) {
            tlen = OperandLen(strIn);
         }
         if (tlen == 0) {
            tlen = LeftParaLen(strIn);
         }
         if (tlen == 0) {
            tlen = RightParaLen(strIn);
         }
         return tlen;
      }

      public static int LeftParaLen(string strIn) {
         int token_length = 0;
         if (strIn.Length > 0) {
            if (strIn[0] == '(') {
               token_length = 1;
            }
         }
         return token_length;
      }

      public static int RightParaLen(string strIn) {
         int token_length = 0;
         if (strIn.Length > 0) {
            if (strIn[0] == ')') {
               token_length = 1;
            }
         }
         return token_length;
      }

      /// <summary>
      /// Single-character operators have length 1, and "min" and "max" count as 3-character
      /// operator tokens.
      /// </summary>
      public static int OperatorLen(string strIn) {
         int token_length = 0;
         if (strIn.Length > 0) {
            int opcode = strIn[0];
            switch (opcode) {
               case '+':
               case '-':
               case '*':
               case '/':
               case '>':
               case '<':
               case '|':
               case '&':
               case '=':
                  token_length = 1;
                  break;
               case 'm':
                  if (strIn.StartsWith("min")) {
                     token_length = 3;
                  }
                  if (strIn.StartsWith("max")) {
                     token_length = 3;
                  }
                  break;
               default:
                  break;
            }
         }
         return token_length;
      }

      /// <summary>
      /// A token that starts with digits or '.' is a number. Otherwise one prefix letter, its
      /// digits and an optional "[n]" make an operand. Example: in "P2[3]+1" the digits after 'P'
      /// give 1 and BracketLength at position 2 gives 3, so the token is "P2[3]" of length 5.
      /// </summary>
      public static int OperandLen(string strIn) {
         int token_length = 0;
         if (strIn.Length > 0) {
            token_length = NumberLength(strIn, 0);
            if (token_length == 0) {
               int NumLen = NumberLength(strIn, 1);
               if (NumLen > 0) {
                  NumLen += BracketLength(strIn, NumLen + 1);
                  int TypeChar = strIn[0];
                  switch (TypeChar) {
                  // Q and R with digits are not operands, and no other rule matches them, so
                  // TokenEquation reports the equation as invalid.
                  case 'Q':
                  case 'R':
                     break;
                  case 'M':
                  case 'P':
                  case 'S':
                  case 'T':
                     token_length = NumLen + 1;
                     break;
                  default:
                     break;
                  }
               }
            }
         }
         return token_length;
      }

      /// <summary>
      /// Returns the length of a "[digits]" group starting at StartPos, or 0 when there is none.
      /// "[]" counts as 2.
      /// </summary>
      public static int BracketLength(string strIn, int StartPos) {
         int brace_len = 0;
         if (strIn.Length > StartPos) {
            if (strIn[StartPos] == '[') {
               brace_len++;
               // The scan stops one short of the end, since the last character can only be the
               // closing ']'.
               for (int ii = StartPos + 1; ii < (strIn.Length - 1); ii++) {
                  if (strIn[ii] < '0' || strIn[ii] > '9') {
                     break;
                  }
                  brace_len++;
               }
               // Without a closing ']' the length is 0, so the '[' is left as untokenizable text
               // and TokenEquation rejects the equation.
               if ((StartPos + brace_len < strIn.Length) && (strIn[StartPos + brace_len] == ']')) {
                  brace_len++;
               } else {
                  brace_len = 0;
               }
            }
         }
         return brace_len;
      }

      /// <summary>
      /// Counts digits and dots with no check on how many dots appear; "1.2.3" is one token of
      /// length 5, and StrUsToDouble then fails to parse it and returns 0.
      /// </summary>
      public static int NumberLength(string strIn, int StartPos) {
         int token_length = 0;
         for (int ii = StartPos; ii < strIn.Length; ii++) {
            if ((strIn[ii] < '0' || strIn[ii] > '9') && 
                (strIn[ii] != '.')) {
               break;
            }
            token_length++;
         }
         return token_length;
      }

      /// <summary>
      /// Reads the integer between the first '[' and the first ']', so "P2[3]" gives 3. A '[' at
      /// position 0 or missing, an empty "[]", or a ']' before the '[' gives 0.
      /// </summary>
      public static int DecodeBracket(string strIn) {
         int iData;
         string strData;
         int indexBr = strIn.IndexOf('[');
         int indexEBr = strIn.IndexOf(']');
         int DataLen = 0;
         iData = 0;
         if (indexBr > 0) {
            DataLen = indexEBr - (indexBr + 1);
            if (DataLen > 0) {
               strData = strIn.Substring(indexBr + 1, DataLen);
               iData = StrToInt32(strData);
            }
         }
         return iData;
      }

      /// <summary>
      /// Formats as upper-case hex padded to ByteCnt digits and keeps only the last ByteCnt digits,
      /// so ByteCnt counts hex digits: (10, 2) gives "0A", (0x1234A, 4) gives "234A" and (-1, 2)
      /// gives "FF".
      /// </summary>
      public static string FormatHex(int iData, int ByteCnt) {
         string FormatCode;
         string strData;
         int strPos;

         FormatCode = "X0" + ByteCnt.ToString("D1");      // radix of 16, pad with leading zeroes
         strData = iData.ToString(FormatCode);
         strPos = strData.Length - ByteCnt;
         if (strPos < 0) {
            strPos = 0;
         }
         return strData.Substring(strPos, ByteCnt);
      }

      /// <summary>
      /// Parses field Sel, counted from 0, of a comma list: ("5,12,7", 1) gives 12. An index past
      /// the end or a field that is not a number gives 0.
      /// </summary>
      public static int GetCommaInt32(string Buff, int Sel) {
         int iData;
         string[] strdata;
         iData = 0;
         strdata = Buff.Split(',');
         if (strdata.Length > Sel) {
            iData = StrToInt32(strdata[Sel]);
         }
         return iData;
      }

      /// <summary>
      /// A string that is too short, has another first letter or has a non-numeric tail gives 0,
      /// the same as "M0", so callers cannot tell failure from index 0.
      /// </summary>
      public static int DecodeMcode(string strSel) {
         if (strSel.Length >= 2) {
            if (strSel[0] == 'M') {
               return (StrToInt32(strSel.Substring(1)));
            }
         }
         return 0;
      }

      public static int DecodeUcode(string strSel) {
         if (strSel.Length >= 2) {
            if (strSel[0] == 'U') {
               return (StrToInt32(strSel.Substring(1)));
            }
         }
         return 0;
      }

      public static int DecodeLcode(string strSel) {
         if (strSel.Length >= 2) {
            if (strSel[0] == 'L') {
               return (StrToInt32(strSel.Substring(1)));
            }
         }
         return 0;
      }

      /// <summary>
      /// Needs at least one character after the prefix; "S12" with "S" gives 12, while "S" alone,
      /// "X12" or "S1a" give 0.
      /// </summary>
      public static int DecodePrefixCode(string strSel, string strPrefix) {
         int SelLen = strPrefix.Length;
         if (strSel.Length > SelLen) {
            if (strSel.StartsWith(strPrefix)) {
               return (StrToInt32(strSel.Substring(SelLen)));
            }
         }
         return 0;
      }

      /// <summary>
      /// Parses with the CultureUs format, so '.' is the decimal point whatever the machine's
      /// settings are. Null or empty input quietly gives 0; text that cannot be parsed shows a
      /// message box and gives 0.
      /// </summary>
      public static double StrUsToDouble(string strData){
         double thenum = 0;
         if (strData != null && strData.Length > 0) {
            try {
               thenum = double.Parse(strData, CultureUs);
            }
            catch (Exception ex) {
               MessageBox.Show("strUsToDouble = " + strData + "   " + ex.Message);
            }
         }
         return thenum;
      }

      /// <summary>
      /// Same as StrUsToDouble, but uses the thread's current culture, so "1,5" can parse as 1.5 on
      /// one machine and fail on another.
      /// </summary>
      public static double StrThemToDouble(string strData) {
         double thenum = 0;
         if (strData != null && strData.Length > 0) {
            try {
               thenum = double.Parse(strData);
            }
            catch (Exception ex) {
               MessageBox.Show("strThemToDouble = " + strData.ToString() + "   " + ex.Message);
            }
         }
         return thenum;
      }

      /// <summary>
      /// Uses the current culture and gives 0 for null, empty, non-numeric or out-of-range input
      /// with no message, so "12a" gives 0.
      /// </summary>
      public static int StrToInt32(string strData) {
         int thenum = 0;
         try {
            thenum = int.Parse(strData);
         }
         catch {
         }
         return thenum;
      }

      /// <summary>
      /// Convert rounds to the nearest even value, so 2.5 gives 2 and 3.5 gives 4; overflow or a
      /// type that cannot be converted gives 0.
      /// </summary>
      public static int ConvertToInt32(object data) {
         int thenum = 0;
         try {
            thenum = Convert.ToInt32(data);
         }
         catch {
         }
         return thenum;
      }

      /// <summary>
      /// FromBase must be 2, 8, 10 or 16, and any other base gives 0. ("FF", 16) gives 255.
      /// </summary>
      public static int ConvertToInt32(string strData, int FromBase) {
         int thenum = 0;
         try {
            thenum = Convert.ToInt32(strData, FromBase);
         }
         catch {
         }
         return thenum;
      }

      public static UInt32 ConvertToUInt32(string strData, int FromBase) {
         uint thenum = 0;
         try {
            thenum = Convert.ToUInt32(strData, FromBase);
         }
         catch {
         }
         return thenum;
      }

      public static double ConvertToDouble(object data){
         double thenum = 0;
         try {
            thenum = Convert.ToDouble(data);
         }
         catch {
         }
         return thenum;
      }

      public static UInt16 ConvertToUInt16(object data) {
         UInt16 thenum = 0;
         try {
            thenum = Convert.ToUInt16(data);
         }
         catch {
         }
         return thenum;
      }

      public static UInt16 ConvertToUInt16(string strData, int FromBase) {
         UInt16 thenum = 0;
         try {
            thenum = Convert.ToUInt16(strData, FromBase);
         }
         catch {
         }
         return thenum;
      }

      public static Int16 ConvertToInt16(object data) {
         Int16 thenum = 0;
         try {
            thenum = Convert.ToInt16(data);
         }
         catch {
         }
         return thenum;
      }

      /// <summary>
      /// With base 16 the digits are read as two's complement, so ("FFFF", 16) gives -1 instead of
      /// failing.
      /// </summary>
      public static Int16 ConvertToInt16(string strData, int FromBase) {
         Int16 thenum = 0;
         try {
            thenum = Convert.ToInt16(strData, FromBase);
         }
         catch {
         }
         return thenum;
      }

      public static byte ConvertToByte(string strData, int FromBase) {
         byte thenum = 0;
         try {
            thenum = Convert.ToByte(strData, FromBase);
         }
         catch {
         }
         return thenum;
      }

      public static decimal ConvertToDecimal(object data) {
         decimal thenum = 0;
         try {
            thenum = Convert.ToDecimal(data);
         }
         catch {
         }
         return thenum;
      }

      /// <summary>
      /// Numbers map to false only when they are zero, and the strings "true" and "false" parse,
      /// but other strings such as "1" fail and give false.
      /// </summary>
      public static bool ConvertToBoolean(object data) {
         bool thenum = false;
         try {
            thenum = Convert.ToBoolean(data);
         }
         catch {
         }
         return thenum;
      }

      /// <summary>
      /// Puts the transfer cursor on the first item of the first category; every level counts from
      /// 1.
      /// </summary>
      public void FirstCat() {
         Mff3Cat = 1;
         Mff3Var = 1;
         Mff3Trace = 1;
         Mff3Point = 1;
      }

      /// <summary>
      /// Each step resets every level below it to 1, so after NextVar the next read starts at trace
      /// 1, point 1 of the new variable.
      /// </summary>
      public void NextCat() {
         Mff3Cat++;
         Mff3Var = 1;
         Mff3Trace = 1;
         Mff3Point = 1;
      }

      public void NextVar() {
         Mff3Var++;
         Mff3Trace = 1;
         Mff3Point = 1;
      }

      public void NextTrace() {
         Mff3Trace++;
         Mff3Point = 1;
      }

      /// <summary>
      /// Moves the point index by StepSize, so a caller can consume several points or characters in
      /// one step.
      /// </summary>
      public void NextPoint(int StepSize) {
         Mff3Point += StepSize;
      }

      /// <summary>
      /// Moves the cursor forward until it names an item that exists and returns true, or returns
      /// false once nothing is left. A loop that calls NextCat leaves its category, and control
      /// falls into the next loop, so empty categories are skipped within one call.
      /// </summary>
      public bool GetXferSel() {
         while (Mff3Cat == MFF3_SETTINGS_VAR) {             // settings first for no loss of point error
            if (Mff3Var > SetVarActive) {
               NextCat();
            } else {
               return true;
            }
         }
         // Trace 1 walks the table's row axis and trace 2 its column axis, each with its own point
         // count; trace 3 moves on to the next table variable.
         while (Mff3Cat == MFF3_TABLE_AXIS) {
            int PointCnt = 0;
            if (Mff3Trace == 1) {
               PointCnt = GetTableVarRowCnt(Mff3Var);
            }
            if (Mff3Trace == 2) {
               PointCnt = GetTableVarColCnt(Mff3Var);
            }
            if (Mff3Var > TableVarActive) {
               NextCat();
            } else if (Mff3Trace > 2) {
               NextVar();
            } else if (Mff3Point > PointCnt) {
               NextTrace();
            } else {
               return true;
            }
         }
         // Here the trace is the table row and the point is the column, so a 3 by 4 table yields
         // 12 cells, row by row.
         while (Mff3Cat == MFF3_TABLE_VAR) {
            if (Mff3Var > TableVarActive) {
               NextCat();
            } else if (Mff3Trace > GetTableVarRowCnt(Mff3Var)) {
               NextVar();
            } else if (Mff3Point > GetTableVarColCnt(Mff3Var)) {
               NextTrace();
            } else {
               return true;
            }
         }
         // Traces and points come from the plot's transfer trace count and each trace's point
         // count; a trace with no points is skipped.
         while (Mff3Cat == MFF3_PLOT_VAR) {
            if (Mff3Var > PlotVarActive) {
               NextCat();
            } else if (Mff3Trace > GetPlotXferTraceCnt(Mff3Var)) {
               NextVar();
            } else if (Mff3Point > GetPlotVarPointCnt(Mff3Var, Mff3Trace)) {
               NextTrace();
            } else {
               return true;
            }
         }
         // The trace is a notes row and the point is a character position in that row's text, so a
         // row "abc" yields points 1 to 3.
         while (Mff3Cat == MFF3_NOTES_VAR) {
            if (Mff3Var > NotesVarActive) {
               NextCat();
            } else if (Mff3Trace > GetNotesRowCount(Mff3Var)) {
               NextVar();
            } else if (Mff3Point > GetNotesRowText(Mff3Var, Mff3Trace).Length) {
               NextTrace();
            } else {
               return true;
            }
         }
         // END takes one step per call: once Var has passed 1 it moves to the next category, then
         // bumps Var and returns true, so the caller sees END, then DONE, before the cursor moves
         // past them.
         while (Mff3Cat == MFF3_END) {
            if (Mff3Var > MFF3_SETTINGS_VAR) {
               NextCat();
            }
            NextVar();
            return true;
         }
         while (Mff3Cat == MFF3_DONE) {
            if (Mff3Var > MFF3_SETTINGS_VAR) {
               NextCat();
            }
            NextVar();
            return true;
         }
         // A category that matches no loop, such as 0 or one past DONE, resets the cursor to NONE
         // and ends the transfer.
         Mff3Cat = MFF3_NONE;
         return false;
      }

      #endregion mff_helper_functions

   }
}
