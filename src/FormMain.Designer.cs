namespace Gousei_kun
{
	partial class FormMain
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のすべてのリソースをクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pictureBoxBack = new System.Windows.Forms.PictureBox();
            this.buttonBack = new System.Windows.Forms.Button();
            this.textBackImage = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.pictureBoxFront = new System.Windows.Forms.PictureBox();
            this.buttonFront = new System.Windows.Forms.Button();
            this.textBoxFront = new System.Windows.Forms.TextBox();
            this.buttonCombine = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.pictureBoxBackColor = new System.Windows.Forms.PictureBox();
            this.buttonBackColor = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBack)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFront)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBackColor)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pictureBoxBack);
            this.groupBox1.Controls.Add(this.buttonBack);
            this.groupBox1.Controls.Add(this.textBackImage);
            this.groupBox1.Location = new System.Drawing.Point(12, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(380, 525);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "背景画像";
            // 
            // pictureBoxBack
            // 
            this.pictureBoxBack.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxBack.Location = new System.Drawing.Point(15, 51);
            this.pictureBoxBack.Name = "pictureBoxBack";
            this.pictureBoxBack.Size = new System.Drawing.Size(348, 461);
            this.pictureBoxBack.TabIndex = 2;
            this.pictureBoxBack.TabStop = false;
            this.pictureBoxBack.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBoxBack_DragDrop);
            this.pictureBoxBack.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxBack_Paint);
            this.pictureBoxBack.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBoxBack_DragEnter);
            // 
            // buttonBack
            // 
            this.buttonBack.Location = new System.Drawing.Point(324, 18);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(44, 19);
            this.buttonBack.TabIndex = 1;
            this.buttonBack.Text = "参照";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // textBackImage
            // 
            this.textBackImage.Enabled = false;
            this.textBackImage.Location = new System.Drawing.Point(15, 18);
            this.textBackImage.Name = "textBackImage";
            this.textBackImage.Size = new System.Drawing.Size(296, 19);
            this.textBackImage.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.pictureBoxFront);
            this.groupBox2.Controls.Add(this.buttonFront);
            this.groupBox2.Controls.Add(this.textBoxFront);
            this.groupBox2.Location = new System.Drawing.Point(400, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(380, 525);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "キャラクター画像";
            // 
            // pictureBoxFront
            // 
            this.pictureBoxFront.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxFront.Location = new System.Drawing.Point(15, 50);
            this.pictureBoxFront.Name = "pictureBoxFront";
            this.pictureBoxFront.Size = new System.Drawing.Size(348, 461);
            this.pictureBoxFront.TabIndex = 5;
            this.pictureBoxFront.TabStop = false;
            this.pictureBoxFront.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBoxFront_DragDrop);
            this.pictureBoxFront.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxFront_Paint);
            this.pictureBoxFront.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxFront_MouseUp);
            this.pictureBoxFront.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBoxFront_DragEnter);
            // 
            // buttonFront
            // 
            this.buttonFront.Location = new System.Drawing.Point(324, 17);
            this.buttonFront.Name = "buttonFront";
            this.buttonFront.Size = new System.Drawing.Size(44, 19);
            this.buttonFront.TabIndex = 4;
            this.buttonFront.Text = "参照";
            this.buttonFront.UseVisualStyleBackColor = true;
            this.buttonFront.Click += new System.EventHandler(this.buttonFront_Click);
            // 
            // textBoxFront
            // 
            this.textBoxFront.Enabled = false;
            this.textBoxFront.Location = new System.Drawing.Point(15, 17);
            this.textBoxFront.Name = "textBoxFront";
            this.textBoxFront.Size = new System.Drawing.Size(296, 19);
            this.textBoxFront.TabIndex = 3;
            // 
            // buttonCombine
            // 
            this.buttonCombine.Location = new System.Drawing.Point(130, 538);
            this.buttonCombine.Name = "buttonCombine";
            this.buttonCombine.Size = new System.Drawing.Size(64, 23);
            this.buttonCombine.TabIndex = 2;
            this.buttonCombine.Text = "合成";
            this.buttonCombine.UseVisualStyleBackColor = true;
            this.buttonCombine.Click += new System.EventHandler(this.buttonCombine_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(212, 538);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(64, 23);
            this.buttonSave.TabIndex = 3;
            this.buttonSave.Text = "保存";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // pictureBoxBackColor
            // 
            this.pictureBoxBackColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxBackColor.Location = new System.Drawing.Point(542, 541);
            this.pictureBoxBackColor.Name = "pictureBoxBackColor";
            this.pictureBoxBackColor.Size = new System.Drawing.Size(20, 19);
            this.pictureBoxBackColor.TabIndex = 4;
            this.pictureBoxBackColor.TabStop = false;
            this.pictureBoxBackColor.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxBackColor_Paint);
            // 
            // buttonBackColor
            // 
            this.buttonBackColor.Location = new System.Drawing.Point(585, 538);
            this.buttonBackColor.Name = "buttonBackColor";
            this.buttonBackColor.Size = new System.Drawing.Size(64, 23);
            this.buttonBackColor.TabIndex = 5;
            this.buttonBackColor.Text = "背景色";
            this.buttonBackColor.UseVisualStyleBackColor = true;
            this.buttonBackColor.Click += new System.EventHandler(this.buttonBackColor_Click);
            // 
            // FormMain
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 573);
            this.Controls.Add(this.buttonBackColor);
            this.Controls.Add(this.pictureBoxBackColor);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCombine);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.Text = "合成くん";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormMain_Paint);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FormMain_DragEnter);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBack)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxFront)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBackColor)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.TextBox textBackImage;
        private System.Windows.Forms.PictureBox pictureBoxBack;
        private System.Windows.Forms.PictureBox pictureBoxFront;
        private System.Windows.Forms.Button buttonFront;
        private System.Windows.Forms.TextBox textBoxFront;
        private System.Windows.Forms.Button buttonCombine;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.PictureBox pictureBoxBackColor;
        private System.Windows.Forms.Button buttonBackColor;
    }
}
