namespace CommonControls
{
	partial class MessageStructureView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tvStruct = new System.Windows.Forms.TreeView();
			this.tmrMain = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// tvStruct
			// 
			this.tvStruct.BackColor = System.Drawing.Color.White;
			this.tvStruct.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tvStruct.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvStruct.FullRowSelect = true;
			this.tvStruct.HideSelection = false;
			this.tvStruct.HotTracking = true;
			this.tvStruct.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.tvStruct.Location = new System.Drawing.Point(0, 0);
			this.tvStruct.Margin = new System.Windows.Forms.Padding(0);
			this.tvStruct.Name = "tvStruct";
			this.tvStruct.ShowNodeToolTips = true;
			this.tvStruct.Size = new System.Drawing.Size(291, 150);
			this.tvStruct.TabIndex = 2;
			this.tvStruct.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvStruct_NodeMouseClick);
			// 
			// tmrMain
			// 
			this.tmrMain.Tick += new System.EventHandler(this.tmrMain_Tick);
			// 
			// MessageStructureView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tvStruct);
			this.Name = "MessageStructureView";
			this.Size = new System.Drawing.Size(291, 150);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TreeView tvStruct;
		private System.Windows.Forms.Timer tmrMain;

	}
}
