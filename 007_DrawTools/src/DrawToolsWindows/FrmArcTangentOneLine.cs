/*
 * Provides a modal tool window for the arc-tangent-to-one-line drawing tool. It collects a From
 * point and a To point, then either arc values (radius, arc length or delta) or a line distance,
 * depending on which radio button is chosen. Eight input controls are addressed by index 1 to 8
 * through GetCurrentControl and GetFieldName. Store tags the gathered data with "<NewArc>" or
 * "<NewLine>" and sends it to the drawing area control with WM_COPYDATA.
 */
using System.Drawing;using System.Windows.Forms;using ControlLib;using DrawTools;
namespace DrawToolsWindows{
internal class FrmArcTangentOneLine:MCModalForm{private System.ComponentModel.IContainer components;private Button buttonStore,buttonCancel;private GroupBox groupBox2;
private Label labelRadius,labelPoint1,labelPoint2,labelArcLength,labelLineDistance;private DelayTextBox textRadius,textPt1,textPt2,textArcLength,textLineDistance;private RadioButton radioButtonLine,radioButtonArc;private DelayTextBox textDelta;private Label labelDelta;
/// <summary>
/// The count of 8 matches the indices 1 to 8 that GetCurrentControl and GetFieldName handle.
/// </summary>
public FrmArcTangentOneLine(DrawAreaControl drawArea,string help):base(drawArea,help){InitializeComponent();ToolType=(int)DrawToolType.ArcTangentOneLine;ControlCountEdit=ControlCountEditInitial=8;}
/// <summary>
/// Setup runs with InternalFlag raised. Arc mode is the default, the line distance box starts
/// disabled, and focus goes to index 1, the From point.
/// </summary>
public override void MCModalForm_Load(object sender,System.EventArgs e){InternalFlag=true;InitializeHelperObjects();base.MCModalForm_Load(sender,e);textDelta.UpperCase=true;radioButtonArc.Checked=true;textLineDistance.Enabled=false;SetFocus(1);InternalFlag=false;}
public override Point GetButtonStoreLocation(){return GetButtonStoreLocation(1,buttonStore.Location);}
private void btnStore_Click(object sender,System.EventArgs e){Store();}
private void buttonCancel_Click(object sender,System.EventArgs e){Final();}
/// <summary>
/// Each index from 1 to 8 maps to one control, in the same order as GetFieldName. Any other index
/// returns null.
/// </summary>
public override Control GetCurrentControl(int ix){Control c=null;switch(ix){case 1:c=textPt1;break;case 2:c=textPt2;break;case 3:c=radioButtonArc;break;case 4:c=textRadius;break;case 5:c=textArcLength;break;case 6:c=textDelta;break;case 7:c=radioButtonLine;break;case 8:c=textLineDistance;break;}return c;}
public override string GetFieldName(int ix){string txt="";switch(ix){case 1:txt=labelPoint1.Text;break;case 2:txt=labelPoint2.Text;break;case 3:txt=radioButtonArc.Text;break;case 4:txt=labelRadius.Text;break;case 5:txt=labelArcLength.Text;break;case 6:txt=labelDelta.Text;break;case 7:txt=radioButtonLine.Text;break;case 8:txt=labelLineDistance.Text;break;}return txt;}
/// <summary>
/// Ensures a mode is chosen before the base refresh; if neither radio button is checked, Arc is
/// selected.
/// </summary>
public override void RefreshInput(){if(!radioButtonArc.Checked&&!radioButtonLine.Checked){radioButtonArc.Checked=true;}base.RefreshInput();}
/// <summary>
/// Running the override's refresh after clearing restores Arc mode if clearing left both radio
/// buttons unchecked.
/// </summary>
public override void ClearInputFields(int func){base.ClearInputFields(func);RefreshInput();}
/// <summary>
/// On success only the base refresh runs, because a radio button is already checked at this point.
/// </summary>
public override bool Store(){base.Store();string sData=(radioButtonArc.Checked)?"<NewArc>":"<NewLine>";SendMessage(CommonSettings.Win32.WM_COPYDATA,GetData(sData),Dac.ControlID);if(StoreComplete){base.RefreshInput();}return StoreComplete;}
protected override void Dispose(bool disposing){if(disposing&&(components!=null)){components.Dispose();}base.Dispose(disposing);}
/// <summary>
/// Setting AcceptButton and CancelButton lets Enter trigger Store and Escape trigger Cancel.
/// </summary>
private void InitializeComponent(){System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(FrmArcTangentOneLine));this.buttonStore=new Button();this.buttonCancel=new Button();this.labelPoint1=new Label();this.labelPoint2=new Label();this.textPt1=new DelayTextBox();this.textPt2=new DelayTextBox();this.groupBox2=new GroupBox();this.textDelta=new DelayTextBox();this.labelDelta=new Label();this.radioButtonLine=new RadioButton();this.radioButtonArc=new RadioButton();this.textLineDistance=new DelayTextBox();this.labelLineDistance=new Label();this.textArcLength=new DelayTextBox();this.labelArcLength=new Label();this.textRadius=new DelayTextBox();this.labelRadius=new Label();this.groupBox2.SuspendLayout();SuspendLayout();
this.buttonStore.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));this.buttonStore.Location=new Point(58,258);this.buttonStore.Name="buttonStore"; this.buttonStore.Size=new Size(77,25);this.buttonStore.TabIndex=1;this.buttonStore.Text="Store";this.buttonStore.UseVisualStyleBackColor=true;this.buttonStore.Click+=new System.EventHandler(this.btnStore_Click);
this.buttonCancel.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));this.buttonCancel.DialogResult=System.Windows.Forms.DialogResult.Cancel;this.buttonCancel.Location=new Point(142,258);this.buttonCancel.Name="buttonCancel";this.buttonCancel.Size=new Size(77,25);this.buttonCancel.TabIndex=2;this.buttonCancel.Text="Cancel";this.buttonCancel.UseVisualStyleBackColor=true;this.buttonCancel.Click+=new System.EventHandler(this.buttonCancel_Click);
this.labelPoint1.AutoSize=true;this.labelPoint1.Location=new Point(6,20);this.labelPoint1.Name="labelPoint1";this.labelPoint1.Size=new Size(30,13);
this.labelPoint1.TabIndex=0;this.labelPoint1.Text="From";this.labelPoint2.AutoSize=true;this.labelPoint2.Location=new Point(6,48);this.labelPoint2.Name="labelPoint2";this.labelPoint2.Size=new Size(20,13);this.labelPoint2.TabIndex=2;this.labelPoint2.Text="To";
this.textPt1.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right)));this.textPt1.HideOnEnter=false;this.textPt1.Location=new Point(89,17);this.textPt1.Name="textPt1";this.textPt1.Size=new Size(110,20);this.textPt1.TabIndex=1;this.textPt1.UpperCase=false;
this.textPt2.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right)));this.textPt2.HideOnEnter=false;this.textPt2.Location=new Point(89,45);this.textPt2.Name="textPt2";this.textPt2.Size=new Size(110,20);this.textPt2.TabIndex=3;this.textPt2.UpperCase=false; this.groupBox2.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right)));
this.groupBox2.Controls.Add(this.textDelta);this.groupBox2.Controls.Add(this.labelDelta);this.groupBox2.Controls.Add(this.radioButtonLine);this.groupBox2.Controls.Add(this.radioButtonArc);this.groupBox2.Controls.Add(this.textLineDistance);
this.groupBox2.Controls.Add(this.labelLineDistance);this.groupBox2.Controls.Add(this.textArcLength);this.groupBox2.Controls.Add(this.labelArcLength);this.groupBox2.Controls.Add(this.textRadius);this.groupBox2.Controls.Add(this.labelRadius);
this.groupBox2.Controls.Add(this.textPt2);this.groupBox2.Controls.Add(this.textPt1);this.groupBox2.Controls.Add(this.labelPoint2);this.groupBox2.Controls.Add(this.labelPoint1);this.groupBox2.Location=new Point(4,-3);this.groupBox2.Name="groupBox2"; this.groupBox2.Size=new Size(218,255);
this.groupBox2.TabIndex=0;this.groupBox2.TabStop=false;
this.textDelta.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right)));this.textDelta.HideOnEnter=false;this.textDelta.Location=new Point(123,160);this.textDelta.Name="textDelta";this.textDelta.Size=new Size(76,20);this.textDelta.TabIndex=10;this.textDelta.UpperCase=false;
this.labelDelta.AutoSize=true;this.labelDelta.Location=new Point(41,163);this.labelDelta.Name="labelDelta";this.labelDelta.Size=new Size(49,13);this.labelDelta.TabIndex=9;this.labelDelta.Text="Or  Delta"; this.radioButtonLine.AutoSize=true;
this.radioButtonLine.Location=new Point(17,201);this.radioButtonLine.Name="radioButtonLine";this.radioButtonLine.Size=new Size(70,17);this.radioButtonLine.TabIndex=11;this.radioButtonLine.TabStop=true;this.radioButtonLine.Text="New Line";this.radioButtonLine.UseVisualStyleBackColor=true;
this.radioButtonArc.AutoSize=true;this.radioButtonArc.Location=new Point(17,84);this.radioButtonArc.Name="radioButtonArc";this.radioButtonArc.Size=new Size(66,17);this.radioButtonArc.TabIndex=4;this.radioButtonArc.TabStop=true;this.radioButtonArc.Text="New Arc";this.radioButtonArc.UseVisualStyleBackColor=true;
this.textLineDistance.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right)));this.textLineDistance.HideOnEnter=false;this.textLineDistance.Location=new Point(123,226);this.textLineDistance.Name="textLineDistance";this.textLineDistance.Size=new Size(76,20);this.textLineDistance.TabIndex=13;this.textLineDistance.UpperCase=false;
this.labelLineDistance.AutoSize=true;this.labelLineDistance.Location=new Point(40,229);this.labelLineDistance.Name="labelLineDistance";this.labelLineDistance.Size=new Size(49,13);this.labelLineDistance.TabIndex=12;this.labelLineDistance.Text="Distance"; this.textArcLength.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right)));
this.textArcLength.HideOnEnter=false;this.textArcLength.Location=new Point(123,134);this.textArcLength.Name="textArcLength";this.textArcLength.Size=new Size(76,20);this.textArcLength.TabIndex=8;this.textArcLength.UpperCase=false;
this.labelArcLength.AutoSize=true;this.labelArcLength.Location=new Point(41,137);this.labelArcLength.Name="labelArcLength";this.labelArcLength.Size=new Size(59,13);this.labelArcLength.TabIndex=7;this.labelArcLength.Text="Arc Length"; this.textRadius.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Left)|AnchorStyles.Right)));
this.textRadius.HideOnEnter=false;this.textRadius.Location=new Point(123,108);this.textRadius.Name="textRadius";this.textRadius.Size=new Size(76,20);this.textRadius.TabIndex=6;this.textRadius.UpperCase=false;
this.labelRadius.AutoSize=true;this.labelRadius.Location=new Point(40,111);this.labelRadius.Name="labelRadius";this.labelRadius.Size=new Size(40,13);this.labelRadius.TabIndex=5;this.labelRadius.Text="Radius";
this.AcceptButton=this.buttonStore;this.AutoScaleDimensions=new System.Drawing.SizeF(6F,13F);this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;this.CancelButton=this.buttonCancel;this.ClientSize=new Size(228,289);this.Controls.Add(this.buttonCancel);
this.Controls.Add(this.buttonStore);this.Controls.Add(this.groupBox2); this.FormBorderStyle=FormBorderStyle.SizableToolWindow;this.Icon=((System.Drawing.Icon)(resources.GetObject("$this.Icon")));this.MaximizeBox=false;this.MinimizeBox=false;this.Name="FrmArcTangentOneLine";
this.ShowInTaskbar=false;this.Text="Arc Tangent - One Line";this.groupBox2.ResumeLayout(false);this.groupBox2.PerformLayout(); this.ResumeLayout(false);}}}
