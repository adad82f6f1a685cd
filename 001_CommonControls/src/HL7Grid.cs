/*
 * DataGridView preset for lists: users cannot add, delete or resize rows, only one full row can be
 * selected, alternate rows are shaded, and the headers use white text on the same colour as
 * HL7UIDefinitions.CaptionBackground.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
   public class HL7Grid : DataGridView
   {
      private System.ComponentModel.IContainer components;
      
      public HL7Grid()
      {
         // This call is required by the Windows.Forms Designer.
         InitializeComponent();
      } //End of 'HL7Grid' constructor


      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }

         }
         //always call base class Dispose
         base.Dispose(disposing);
      }

      #region Component Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
		 DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
		 DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
		 ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         this.SuspendLayout();

		 // 
		 // HL7Grid
		 // 
		 AllowUserToAddRows = false;
		 AllowUserToDeleteRows = false;
		 AllowUserToResizeRows = false;
		 dataGridViewCellStyle1.BackColor = Color.FromArgb(246, 246, 246);
		 dataGridViewCellStyle1.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point,  ((byte)(204)));
		 dataGridViewCellStyle1.ForeColor = Color.Black;
		 dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(213, 218, 223);
		 dataGridViewCellStyle1.SelectionForeColor = Color.Black;
		 AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
		 AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
		 BackgroundColor = Color.White;
		 BorderStyle = BorderStyle.None;
		 ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
		 dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
		 dataGridViewCellStyle2.BackColor = Color.FromArgb(80, 115, 142);
		 dataGridViewCellStyle2.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point,  ((byte)(204)));
		 dataGridViewCellStyle2.ForeColor = Color.White;
		 dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
		 dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
		 dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
		 ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
		 ColumnHeadersHeight = 30;
		 dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
		 dataGridViewCellStyle3.BackColor = SystemColors.Window;
		 dataGridViewCellStyle3.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point,  ((byte)(204)));
		 dataGridViewCellStyle3.ForeColor = Color.Black;
		 dataGridViewCellStyle3.SelectionBackColor = Color.FromArgb(213, 218, 223);
		 dataGridViewCellStyle3.SelectionForeColor = Color.Black;
		 dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
		 DefaultCellStyle = dataGridViewCellStyle3;
		 EditMode = DataGridViewEditMode.EditOnEnter;
		 EnableHeadersVisualStyles = false;
		 GridColor = Color.Gainsboro;
		 MultiSelect = false;
		 RowHeadersVisible = false;
		 SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		 ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
         this.ResumeLayout(false);
      }
      #endregion   
   }
} //End of namespace 'CommonControls'
