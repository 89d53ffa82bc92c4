/*
 * Every 30 seconds the form sends pending product images from the local Jet photo table tblFotos.
 * For each pending row, EnviaImagem copies the source file, or re-encodes it as JPEG when it is
 * large, into the configured image folder under a SKU_barcode_order name. It then uploads that
 * file by FTP to the NET server, records the name in the SQL Server product tables, and sets
 * tblFotos status flags one step at a time. timer1_Tick counts the seconds, locks the controls and
 * calls EnviaImagem, which unlocks them and restarts the timer when it finishes. PreencheGrid
 * rebuilds the grid from tblFotos using the filter in cMostrar. Pausing stops the timer and
 * enables marking selected rows for resend, which resets their flags.
 */
using System;
using System.Configuration;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace ftp_img
{
    public partial class frmFtp : Form
    {

        /// <summary>
        /// Set to 1 inside the read loop, which runs only after cnnConectaSQL has been opened. The
        /// finally block of EnviaImagem disposes cnnConectaSQL only when this is 1.
        /// </summary>
        int iConecta = 0;
        /// <summary>
        /// Filter read by PreencheGrid and set by the radio button handlers. "ENVIADO" and "NÃO
        /// ENVIADO" pick a WHERE clause; any other value lists every row.
        /// </summary>
        string cMostrar = "TODOS";
        /// <summary>
        /// Query text shared by all methods, and overwritten before each command is built.
        /// </summary>
        string cSQL = "";

        /// <summary>
        /// SQL Server connection opened by EnviaImagem only when tblFotos has pending rows. It is
        /// released both at the end of the pass and in the finally block.
        /// </summary>
        public static SqlConnection cnnConectaSQL;
        /// <summary>
        /// Result of the last UploadFTP_NET call: 1 once the whole file was written, 0 when the
        /// upload threw. EnviaImagem reads it right after each call.
        /// </summary>
        public static int iStatusEnvio = 0;
        /// <summary>
        /// Seconds counted by timer1_Tick since the last pass. Pausing stops the timer without
        /// clearing this count, so the countdown resumes where it stopped.
        /// </summary>
        int iSegundos = 0;

        public frmFtp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the grid before the timer starts, so the first view does not wait for the first
        /// send pass.
        /// </summary>
        private void frmFtp_Load(object sender, EventArgs e)
        {
            PreencheGrid();
            // One tick per second; timer1_Tick starts a pass on the 30th tick.
            timer1.Interval = 1000;
            timer1.Enabled = true;
            // Tick is subscribed here, not in InitializeComponent, so the handler is attached once
            // per form when Load runs.
            timer1.Tick += timer1_Tick;
            tspbProgresso.Visible = false;
            tsslStatus.Text = "Aguardando, para iniciar envio de novos arquivos ...";
            tsslNET.Text = "NET";
            tsslBR.Text = "BR";
        }

        /// <summary>
        /// Processes every tblFotos row with StatusConf=1 that still lacks the NET upload, the BR
        /// flag or the product-table update. It runs on the UI thread from the timer tick. On
        /// success it refreshes the grid and restarts the timer. On an exception it removes the
        /// failing row and restarts the program.
        /// </summary>
        private void EnviaImagem()
        {
            // iContaNET is the 1-based index of the current row and drives the progress bar.
            // iEnviaUpd allows the SQL Server step. id is declared outside try so the catch block
            // can delete the row that failed.
            int iContaNET = 0;
            int iEnviaUpd = 0;
            string id = "";

            try
            {

                // Abre tabela de fotos
                OleDbConnection cnnConectaOleDB = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConfigurationManager.AppSettings["BancoFotos"]);
                cnnConectaOleDB.Open();

                // Uses the same WHERE clause as the reader below, so Maximum equals the number of
                // rows the loop will see. For example, 5 pending rows give Maximum 5 and Value
                // runs from 1 to 5.
                OleDbCommand cmdAux = new OleDbCommand("SELECT COUNT(*) FROM tblFotos WHERE StatusConf=1 AND (StatusFtpNet=0 OR StatusFtpBr=0 OR StatusUpd=0)", cnnConectaOleDB);
                int iRecs = Convert.ToInt32(cmdAux.ExecuteScalar().ToString());
                tspbProgresso.Maximum = iRecs;

                // Rows are sorted by Id, then by Ordem, within the pass.
                OleDbCommand comm = new OleDbCommand("SELECT * FROM tblFotos WHERE StatusConf=1 AND (StatusFtpNet=0 OR StatusFtpBr=0 OR StatusUpd=0) ORDER BY Id, Ordem ASC", cnnConectaOleDB);
                OleDbDataReader reader = comm.ExecuteReader();

                // With no pending rows, the SQL connection is never opened and the code goes
                // straight to the grid refresh and UI reset below.
                if (reader.HasRows)
                {

                    tsslStatus.Text = "Enviando arquivos de imagem para servidor de imagens (armazenamento em nuvem)";

                    // The server comes from the ServidorBanco setting and the catalog is fixed.
                    // MultipleActiveResultSets is turned on in the connection string.
                    cnnConectaSQL = new SqlConnection("Data Source=" + ConfigurationManager.AppSettings["ServidorBanco"] + "; Initial Catalog=mivino; User ID=<db-user>; Password=<db-password>; MultipleActiveResultSets=True");
                    cnnConectaSQL.Open();

                    while (reader.Read())
                    {
                        // Marks that cnnConectaSQL is open, for the finally block.
                        iConecta = 1;
                        id = reader["Id"].ToString();
                        string sku = reader["ProdutoID"].ToString();
                        string ordem = reader["Ordem"].ToString();

                        // The counter is incremented before it is assigned, so the progress bar
                        // shows the current row's position. This relies on the reader returning no
                        // more rows than iRecs, because Value must stay within Maximum.
                        iContaNET++;
                        tspbProgresso.Visible = true;
                        tspbProgresso.Value = iContaNET;
                        tsslStatus.Text = "Enviando arquivo " + iContaNET + " de " + iRecs;

                        // When the source file is gone, the else branch deletes every tblFotos row
                        // of the same ProdutoID, not only this one. For example, a product with
                        // three images and one missing file loses all three rows.
                        if (File.Exists(reader["Caminho"].ToString()))
                        {

                            string cExtensao = Path.GetExtension(reader["Caminho"].ToString());
                            // The final path is PastaImagens followed directly by
                            // sku_CodigoBarras_Ordem and the source extension. For example, sku
                            // 123, barcode 789, order 2 and a .png source give PastaImagens +
                            // "123_789_2.png". The setting must therefore end with a path
                            // separator.
                            string cArquivoFnl = ConfigurationManager.AppSettings["PastaImagens"] + sku + "_" + reader["CodigoBarras"].ToString() + "_" + reader["Ordem"].ToString() + cExtensao + "";

                            // File.Copy below does not overwrite, so a leftover final file from an
                            // earlier pass or a resend is removed first.
                            if (File.Exists(cArquivoFnl))
                            {
                                File.Delete(cArquivoFnl);
                            }

                            // Verifica se arquivo original esta com tamanho mair que 300Kb
                            long lFileSize = new System.IO.FileInfo(reader["Caminho"].ToString()).Length;
                            // Only files strictly over 300,000 bytes are re-encoded. A file of
                            // exactly 300,000 bytes is copied unchanged.
                            if (lFileSize > 300000)
                            {

                                tsslStatus.Text = "Aguarde, diminuindo tamanho (Bytes) do arquivo ...";
                                // The using block disposes the Bitmap, which releases the lock
                                // GDI+ holds on the source file.
                                using (Bitmap original_image = new Bitmap(reader["Caminho"].ToString()))
                                {
                                    //Codec do tipo JPG
                                    ImageCodecInfo jpgEncoder = ImageCodecInfo.GetImageEncoders().First(enc => enc.FormatID == ImageFormat.Jpeg.Guid);
                                    System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;
                                    EncoderParameters myEncoderParameters = new EncoderParameters(1);
                                    // Quality takes a long value on a 0 to 100 scale, and 100 is
                                    // its top. The pixel dimensions are kept as they are.
                                    EncoderParameter myEncoderParameter = new EncoderParameter(encoder, 100L);
                                    myEncoderParameters.Param[0] = myEncoderParameter;
                                    original_image.Save(cArquivoFnl, jpgEncoder, myEncoderParameters);
                                }

                            }
                            else
                            {
                                File.Copy(reader["Caminho"].ToString(), cArquivoFnl);
                            }

                            // Stores the final file name once, so the grid can build the local
                            // path even before any upload succeeds.
                            if (reader["NomeArq"].ToString() == "")
                            {
                                cSQL = "UPDATE tblFotos SET NomeArq=? WHERE Id=?";
                                OleDbCommand cmdUp = new OleDbCommand(cSQL, cnnConectaOleDB);
                                cmdUp.Parameters.AddWithValue("@NomeArq", Path.GetFileName(cArquivoFnl));
                                cmdUp.Parameters.AddWithValue("@Id", id);
                                cmdUp.ExecuteNonQuery();
                                cmdUp.Dispose();
                            }

                            // The flag is compared as text, so "0" means the NET upload is still
                            // pending. Rows already uploaded skip straight to the else branch.
                            if (reader["StatusFtpNet"].ToString() == "0")
                            {
                                tsslStatus.Text = "Enviando arquivos de imagem para servidor NET";

                                // For rows marked for resend, the old remote copy is deleted
                                // before the new upload. The boolean result is ignored, so a
                                // failed delete does not stop the upload.
                                if (reader["Reenvio"].ToString() == "1")
                                {
                                    DeleteFileOnFtpServer(new Uri("ftp://" + ConfigurationManager.AppSettings["ServidorFtp"] + "/web/upload/produtos/big/" + Path.GetFileName(cArquivoFnl)), "<ftp-user>", "<ftp-password>");
                                }

                                // UploadFTP_NET reports its outcome only through the static
                                // iStatusEnvio, which the next line reads.
                                UploadFTP_NET(cArquivoFnl);

                                // On success this row sets StatusFtpNet=1, rewrites NomeArq and
                                // allows the SQL Server step for this row.
                                if (iStatusEnvio == 1)
                                {
                                    cSQL = "UPDATE tblFotos SET NomeArq=?, StatusFtpNet=1 WHERE Id=?";
                                    OleDbCommand cmdEnv = new OleDbCommand(cSQL, cnnConectaOleDB);
                                    cmdEnv.Parameters.AddWithValue("@NomeArq", Path.GetFileName(cArquivoFnl));
                                    cmdEnv.Parameters.AddWithValue("@Id", id);
                                    cmdEnv.ExecuteNonQuery();
                                    cmdEnv.Dispose();
                                    iEnviaUpd = 1;
                                    tsslNET.ForeColor = Color.Black;
                                    tsslNET.ToolTipText = "Servidor NET ativo (Guarda imagens SGI.NET, Mercado Livre e B2W)";
                                }
                                else
                                {
                                    // On failure StatusFtpNet stays 0, so the row matches the
                                    // pending query again and is retried on the next 30-second
                                    // pass. The SQL Server step is skipped.
                                    iEnviaUpd = 0;
                                    tsslNET.ForeColor = Color.Red;
                                    tsslNET.ToolTipText = "Servidor NET inoperante (Cadastre normalmente, quando servidor voltar as imagens serão enviadas)";
                                }

                            }
                            else
                            {
                                // The file was already on the NET server in an earlier pass, so
                                // only the SQL Server step can still be pending.
                                iEnviaUpd = 1;
                                tsslNET.ForeColor = Color.Black;
                            }

                            // Product tables are touched only after the file is on the NET server,
                            // and only while StatusUpd is 0. A row that completed this step is not
                            // written twice.
                            if (iEnviaUpd == 1 && reader["StatusUpd"].ToString() == "0")
                            {

                                tsslStatus.Text = "Gravando nome da imagem no cadastro no banco de dados";

                                // Order 1 is the product's main image. It goes into
                                // Sebos_Produtos.Imagem and copies the per-channel status columns
                                // of tblFotos into the matching *_Upd columns, with SO_Upd fixed
                                // at 1.
                                if (ordem == "1")
                                {
                                    cSQL = "UPDATE Sebos_Produtos SET Imagem=@Imagem, ";
                                    cSQL = cSQL + "ML_Upd=@ML_Upd, ";
                                    cSQL = cSQL + "B2W_Upd=@B2W_Upd, ";
                                    cSQL = cSQL + "SP_Upd=@SP_Upd, ";
                                    cSQL = cSQL + "SHP_Upd=@SHP_Upd, ";
                                    cSQL = cSQL + "EV_Upd=@EV_Upd, ";
                                    cSQL = cSQL + "SO_Upd=1 ";
                                    cSQL = cSQL + "WHERE ProdutoID=@ProdutoID";
                                    SqlCommand cmdUpIMG = new SqlCommand(cSQL, cnnConectaSQL);
                                    cmdUpIMG.Parameters.AddWithValue("@Imagem", Path.GetFileName(cArquivoFnl));
                                    cmdUpIMG.Parameters.AddWithValue("@ML_Upd", reader["ML_Status"]);
                                    cmdUpIMG.Parameters.AddWithValue("@B2W_Upd", reader["B2W_Status"]);
                                    cmdUpIMG.Parameters.AddWithValue("@SP_Upd", reader["SP_Status"]);
                                    cmdUpIMG.Parameters.AddWithValue("@SHP_Upd", reader["SHP_Status"]);
                                    cmdUpIMG.Parameters.AddWithValue("@EV_Upd", reader["EV_Status"]);
                                    cmdUpIMG.Parameters.AddWithValue("@ProdutoID", sku);
                                    cmdUpIMG.ExecuteNonQuery();
                                    cmdUpIMG.Dispose();
                                }
                                else
                                {
                                    // Deleting before inserting keeps a single
                                    // Sebos_Produtos_Imagens row per ProdutoID and file name, so
                                    // resending the same image does not add a duplicate.
                                    cSQL = "DELETE FROM Sebos_Produtos_Imagens ";
                                    cSQL = cSQL + "WHERE Imagem=@Imagem ";
                                    cSQL = cSQL + "AND ProdutoID=@ProdutoID";
                                    SqlCommand cmdDeleteIMG = new SqlCommand(cSQL, cnnConectaSQL);
                                    cmdDeleteIMG.Parameters.AddWithValue("@Imagem", Path.GetFileName(cArquivoFnl));
                                    cmdDeleteIMG.Parameters.AddWithValue("@ProdutoID", sku);
                                    cmdDeleteIMG.ExecuteNonQuery();
                                    cmdDeleteIMG.Dispose();

                                    cSQL = "INSERT INTO Sebos_Produtos_Imagens (";
                                    cSQL += "ProdutoID, ";
                                    cSQL += "Imagem";
                                    cSQL += ") VALUES (";
                                    cSQL = cSQL + "@ProdutoID, ";
                                    cSQL = cSQL + "@Imagem)";
                                    SqlCommand cmdInsertIMG = new SqlCommand(cSQL, cnnConectaSQL);
                                    cmdInsertIMG.Parameters.AddWithValue("@ProdutoID", sku);
                                    cmdInsertIMG.Parameters.AddWithValue("@Imagem", Path.GetFileName(cArquivoFnl));
                                    cmdInsertIMG.ExecuteNonQuery();
                                    cmdInsertIMG.Dispose();
                                }

                                // Sets StatusUpd=1 and stamps local time as yyyy-MM-dd HH:mm:ss.
                                // DateReenv is used for resends and DateEnv otherwise. Only Id is
                                // passed as a parameter.
                                cSQL = "UPDATE tblFotos SET ";
                                cSQL += "StatusUpd=1, ";
                                if (reader["Reenvio"].ToString() == "1")
                                {
                                    cSQL = cSQL + "DateReenv='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' ";
                                }
                                else
                                {
                                    cSQL = cSQL + "DateEnv='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' ";
                                }
                                cSQL = cSQL + "WHERE Id=?";
                                OleDbCommand cmdUpdFlag = new OleDbCommand(cSQL, cnnConectaOleDB);
                                cmdUpdFlag.Parameters.AddWithValue("@Id", id);
                                cmdUpdFlag.ExecuteNonQuery();
                                cmdUpdFlag.Dispose();

                                // Cleared so the next row has to earn the SQL Server step again.
                                iEnviaUpd = 0;

                            }

                            // Runs for each row whose source file exists, whatever the NET upload
                            // result was.
                            cSQL = "UPDATE tblFotos SET StatusFtpBr=1 WHERE Id=?";
                            OleDbCommand cmdAtualizaFTPBR = new OleDbCommand(cSQL, cnnConectaOleDB);
                            cmdAtualizaFTPBR.Parameters.AddWithValue("@Id", id);
                            cmdAtualizaFTPBR.ExecuteNonQuery();
                            cmdAtualizaFTPBR.Dispose();
                            tsslBR.ForeColor = Color.Black;
                            tsslBR.ToolTipText = "Servidor BR ativo (Guarda imagens MiviNo.com)";

                        }
                        else
                        {

                            // Removes all rows of the product, matched by ProdutoID, because its
                            // source file could not be found.
                            cSQL = "DELETE FROM tblFotos WHERE ProdutoID=?";
                            OleDbCommand cmdDelFlag = new OleDbCommand(cSQL, cnnConectaOleDB);
                            cmdDelFlag.Parameters.AddWithValue("@ProdutoID", sku);
                            cmdDelFlag.ExecuteNonQuery();
                            cmdDelFlag.Dispose();

                        }

                    }

                    cnnConectaSQL.Dispose();
                    cnnConectaSQL.Close();

                }

                cnnConectaOleDB.Dispose();
                cnnConectaOleDB.Close();

                // The grid is reloaded after both connections are released, so it shows the flags
                // written in this pass.
                PreencheGrid();

                // Restores the idle state that timer1_Tick changed before the pass. Resend stays
                // disabled because the timer runs again.
                tsslStatus.Text = "Aguardando, para iniciar envio de novos arquivos ...";
                tspbProgresso.Visible = false;
                lblReenviaImagem.Enabled = false;
                lblPausarEnvio.Enabled = true;
                rbEnviado.Enabled = true;
                rbNaoEnviado.Enabled = true;
                rbTodos.Enabled = true;
                tspbProgresso.Value = 0;
                // The tick handler turned the timer off, and only this line turns it back on after
                // a normal pass.
                timer1.Enabled = true;

            }
            catch (Exception ex)
            {
                // The failing row's Id is shown with the error. Deleting that row below stops the
                // next pass from failing on the same row again.
                MessageBox.Show(ex.Message + " " + id, "Erro Envia Imagem");
                // An empty id means the failure happened before the first row was read, so no row
                // is deleted.
                if (id != "")
                {
                    OleDbConnection cnnConectaOleDB = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConfigurationManager.AppSettings["BancoFotos"]);
                    cnnConectaOleDB.Open();
                    cSQL = "DELETE FROM tblFotos WHERE Id=?";
                    OleDbCommand cmdDel = new OleDbCommand(cSQL, cnnConectaOleDB);
                    cmdDel.Parameters.AddWithValue("@Id", id);
                    cmdDel.ExecuteNonQuery();
                    cmdDel.Dispose();
                    cnnConectaOleDB.Dispose();
                    cnnConectaOleDB.Close();
                }
                // Starts a new instance of the program and closes this one, instead of re-enabling
                // the timer.
                System.Diagnostics.Process.Start(Application.ExecutablePath);
                Application.Exit();
            }
            finally
            {
                // Runs on both the success and failure paths whenever a row was read. On success
                // the connection was already released above.
                if (iConecta == 1)
                {
                    cnnConectaSQL.Dispose();
                    cnnConectaSQL.Close();
                }
            }

        }

        /// <summary>
        /// Rebuilds the grid's columns and rows on each call, showing at most the 1500 newest
        /// tblFotos rows (highest Id first). The column order is a contract with other handlers.
        /// The resend handler writes cells 6 to 9 (NET, UPD, BR, Status). The double-click handler
        /// reads cells 14 and 15 (original and final path).
        /// </summary>
        private void PreencheGrid()
        {
            string cCopiado = "";
            string cNET = "";
            string cBR = "";
            string cStatus = "";

            try
            {

                this.Cursor = Cursors.WaitCursor;

                // Rows are cleared before columns, and the columns are then added again, so
                // repeated calls do not pile up columns.
                gridProdutos.Rows.Clear();
                gridProdutos.Columns.Clear();
                gridProdutos.AllowUserToAddRows = false;
                gridProdutos.AllowUserToDeleteRows = false;
                gridProdutos.RowHeadersVisible = false;
                gridProdutos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

                // Column 0. Its Name "Sel." is how the resend handler finds the checkbox.
                DataGridViewCheckBoxColumn SEL = new DataGridViewCheckBoxColumn();
                gridProdutos.Columns.Add(SEL);
                SEL.HeaderText = "Sel.";
                SEL.Name = "Sel.";
                SEL.Width = 30;
                SEL.ReadOnly = false;

                // Column 1 is hidden, but the resend handler reads it by name to update tblFotos.
                DataGridViewTextBoxColumn ID = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(ID);
                ID.HeaderText = "Id";
                ID.Name = "Id";
                ID.Width = 60;
                ID.Visible = false;
                ID.ReadOnly = true;
                ID.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                ID.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn ORDEM = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(ORDEM);
                ORDEM.HeaderText = "Ordem";
                ORDEM.Name = "Ordem";
                ORDEM.ToolTipText = "Ordem de inclusão das imagens para cada produto.";
                ORDEM.Width = 40;
                ORDEM.Visible = true;
                ORDEM.ReadOnly = true;
                ORDEM.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                ORDEM.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn SKU = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(SKU);
                SKU.HeaderText = "Cod. Prod. (SKU)";
                SKU.Name = "ProdutoID";
                SKU.Width = 80;
                SKU.ReadOnly = true;
                SKU.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn EAN = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(EAN);
                EAN.HeaderText = "Código de Barras";
                EAN.Name = "Código de Barras";
                EAN.Width = 100;
                EAN.ReadOnly = true;
                EAN.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                EAN.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn TITULO = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(TITULO);
                TITULO.HeaderText = "Título";
                TITULO.Name = "Título";
                TITULO.Width = 250;
                TITULO.ReadOnly = true;
                TITULO.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                DataGridViewTextBoxColumn NET = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(NET);
                NET.HeaderText = "NET";
                NET.Name = "NET";
                NET.Width = 35;
                NET.ReadOnly = true;
                NET.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn UPD = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(UPD);
                UPD.HeaderText = "UPD";
                UPD.Name = "UPD";
                UPD.Width = 35;
                UPD.ReadOnly = true;
                UPD.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn BR = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(BR);
                BR.HeaderText = "BR";
                BR.Name = "BR";
                BR.Width = 35;
                BR.ReadOnly = true;
                BR.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn STATUS = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(STATUS);
                STATUS.HeaderText = "Status";
                STATUS.Name = "Status";
                STATUS.ToolTipText = "Informa se imagem foi enviada com sucesso (status ENVIADO) para servidor de imagens.";
                STATUS.Width = 80;
                STATUS.ReadOnly = true;
                STATUS.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                DataGridViewTextBoxColumn USUARIO = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(USUARIO);
                USUARIO.HeaderText = "Usuário";
                USUARIO.Name = "dUsuario";
                USUARIO.ToolTipText = "Usuário que incluiu a imagem.";
                USUARIO.Width = 120;
                USUARIO.ReadOnly = true;
                USUARIO.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                USUARIO.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                DataGridViewTextBoxColumn DATACAD = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(DATACAD);
                DATACAD.HeaderText = "Data cadastro";
                DATACAD.Name = "dDataCad";
                DATACAD.ToolTipText = "Data e hora exata da inclusão da imagem no cadastro do produto.";
                DATACAD.Width = 120;
                DATACAD.ReadOnly = true;
                DATACAD.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                DATACAD.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn DATAENV = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(DATAENV);
                DATAENV.HeaderText = "Data Envio";
                DATAENV.Name = "dDataEnvio";
                DATAENV.ToolTipText = "Data e hora exata do envio da imagem para servidor de imagens.";
                DATAENV.Width = 120;
                DATAENV.ReadOnly = true;
                DATAENV.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                DATAENV.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                DataGridViewTextBoxColumn DATAREENVIO = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(DATAREENVIO);
                DATAREENVIO.HeaderText = "Data Reenvio";
                DATAREENVIO.Name = "dDataReenvio";
                DATAREENVIO.ToolTipText = "Data e hora exata do reenvio da imagem para servidor de imagens.";
                DATAREENVIO.Width = 120;
                DATAREENVIO.ReadOnly = true;
                DATAREENVIO.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                DATAREENVIO.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

                // Exibe elemento (caminho do arquivo no computador)
                DataGridViewTextBoxColumn PATHARQUIVO = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(PATHARQUIVO);
                PATHARQUIVO.HeaderText = "Localização do arquivo original no computador";
                PATHARQUIVO.Name = "dPathArq";
                PATHARQUIVO.ToolTipText = "Pasta onde esta localizado o arquivo original no computador.";
                PATHARQUIVO.Width = 400;
                PATHARQUIVO.ReadOnly = true;
                PATHARQUIVO.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                PATHARQUIVO.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                DataGridViewTextBoxColumn ARQUIVO = new DataGridViewTextBoxColumn();
                gridProdutos.Columns.Add(ARQUIVO);
                ARQUIVO.HeaderText = "Localização do arquivo final no computador";
                ARQUIVO.Name = "dNomeArq";
                ARQUIVO.ToolTipText = "Pasta onde esta localizado o arquivo final no computador.";
                ARQUIVO.Width = 400;
                ARQUIVO.ReadOnly = true;
                ARQUIVO.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                ARQUIVO.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                OleDbConnection cnnConectaOleDB = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConfigurationManager.AppSettings["BancoFotos"]);
                cnnConectaOleDB.Open();

                // "Enviado" here follows StatusUpd only, not the NET or BR flags.
                if (cMostrar == "ENVIADO")
                {
                    cSQL = "SELECT TOP 1500 * FROM tblFotos WHERE StatusUpd=1 ORDER BY Id DESC";
                }
                else if (cMostrar == "NÃO ENVIADO")
                {
                    cSQL = "SELECT TOP 1500 * FROM tblFotos WHERE StatusUpd=0 ORDER BY Id DESC";
                }
                else
                {
                    cSQL = "SELECT TOP 1500 * FROM tblFotos ORDER BY Id DESC";
                }

                OleDbCommand cmdLista = new OleDbCommand(cSQL, cnnConectaOleDB);
                OleDbDataReader readerLista = cmdLista.ExecuteReader();
                if (readerLista.HasRows)
                {

                    while (readerLista.Read())
                    {

                        // Each 0/1 flag is turned into S or N for display.
                        if (readerLista["StatusFtpNet"].ToString() == "1")
                        {
                            cNET = "S";
                        }
                        else
                        {
                            cNET = "N";
                        }
                        if (readerLista["StatusUpd"].ToString() == "1")
                        {
                            cCopiado = "S";
                            cStatus = "Enviado";
                        }
                        else
                        {
                            cCopiado = "N";
                            cStatus = "Não Enviado";
                        }
                        if (readerLista["StatusFtpBr"].ToString() == "1")
                        {
                            cBR = "S";
                        }
                        else
                        {
                            cBR = "N";
                        }

                        // Values must follow the column order above. The original-path column
                        // falls back to PastaImagens + NomeArq when Caminho is empty. The
                        // final-path column is always PastaImagens + NomeArq.
                        gridProdutos.Rows.Add(false, readerLista["Id"].ToString(),
                                                        readerLista["Ordem"].ToString(),
                                                        readerLista["ProdutoID"].ToString(),
                                                        readerLista["CodigoBarras"].ToString(),
                                                        readerLista["Nome"].ToString(),
                                                        cNET,
                                                        cCopiado,
                                                        cBR,
                                                        cStatus,
                                                        readerLista["Usuario"].ToString(),
                                                        readerLista["DateAdd"].ToString(),
                                                        readerLista["DateEnv"].ToString(),
                                                        readerLista["DateReenv"].ToString(),
                                                        readerLista["Caminho"].ToString() != "" ? readerLista["Caminho"].ToString() : ConfigurationManager.AppSettings["PastaImagens"] + readerLista["NomeArq"].ToString(),
                                                        ConfigurationManager.AppSettings["PastaImagens"] + readerLista["NomeArq"].ToString());

                    }

                }

                cnnConectaOleDB.Dispose();
                cnnConectaOleDB.Close();

            }
            catch (Exception)
            {
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Sends one file with an FTP STOR to the big images folder on the server named by the
        /// ServidorFtp setting, keeping the local file name.
        /// </summary>
        private static void UploadFTP_NET(string filename)
        {

            try
            {

                //Preparando os dados para o upload do aquivo
                String strFtpSeboSO = ConfigurationManager.AppSettings["ServidorFtp"] + "/Web/upload/produtos/big/";
                FileInfo objFile = new FileInfo(filename);
                FtpWebRequest objFTPRequest = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + strFtpSeboSO + "/" + objFile.Name));  //url do site + nome do arquivo
                objFTPRequest.Credentials = new NetworkCredential("<ftp-user>", "<ftp-password>"); //usuario e senha do site
                // Binary mode transfers image bytes without line-ending conversion. Passive mode
                // has the client open the data connection.
                objFTPRequest.KeepAlive = true;
                objFTPRequest.UsePassive = true;
                objFTPRequest.Method = "STOR";
                objFTPRequest.UseBinary = true;
                // The size is taken from the FileInfo, so the file must already be complete when
                // this runs.
                objFTPRequest.ContentLength = objFile.Length;
                //Codigo de envio do arquivo para o FTP
                int intBufferLength = 2048;
                byte[] abyBuffer = new byte[intBufferLength];
                int intBytesRead;
                // The using blocks close both streams when the upload fails too, so the final
                // file is not left locked.
                using (FileStream objFileStream = objFile.OpenRead())
                using (Stream strFTPStream = objFTPRequest.GetRequestStream())
                {
                    intBytesRead = objFileStream.Read(abyBuffer, 0, intBufferLength);
                    while (intBytesRead != 0)
                    {
                        strFTPStream.Write(abyBuffer, 0, intBytesRead);
                        intBytesRead = objFileStream.Read(abyBuffer, 0, intBufferLength);
                    }

                    // Set as soon as every byte has been written to the request stream.
                    iStatusEnvio = 1;

                    strFTPStream.Close();
                    objFileStream.Close();
                }

            }
            catch (Exception)
            {
                // Any exception, from opening the file to getting the FTP stream or writing to it,
                // reports failure. EnviaImagem then leaves StatusFtpNet at 0.
                iStatusEnvio = 0;
            }
        }

        /// <summary>
        /// The handler does not test Checked, so it runs whenever this button's state changes,
        /// whether it is set or cleared, and each run reloads the grid.
        /// </summary>
        private void rbEnviado_CheckedChanged(object sender, EventArgs e)
        {
            cMostrar = "ENVIADO";
            PreencheGrid();
        }

        private void rbNaoEnviado_CheckedChanged(object sender, EventArgs e)
        {
            cMostrar = "NÃO ENVIADO";
            PreencheGrid();
        }

        private void rbTodos_CheckedChanged(object sender, EventArgs e)
        {
            cMostrar = "TODOS";
            PreencheGrid();
        }

        /// <summary>
        /// Counts down to the next pass. After the first tick the text reads 29 seconds. On the
        /// 30th tick a pass starts.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            iSegundos++;
            tsslStatus.Text = "Aguardando, " + (30 - iSegundos) + " segundos para envio de novos arquivos de imagem!";

            if (iSegundos == 30)
            {

                // Controls are locked so the filter and pause cannot change during the pass.
                // EnviaImagem unlocks them afterwards.
                lblReenviaImagem.Enabled = false;
                lblPausarEnvio.Enabled = false;
                rbEnviado.Enabled = false;
                rbNaoEnviado.Enabled = false;
                rbTodos.Enabled = false;
                iSegundos = 0;
                // Stopping the timer before the pass keeps the countdown from running during it.
                // The count was reset to 0 just above.
                timer1.Enabled = false;
                tsslStatus.Text = "Aguarde, enviando imagens...";
                EnviaImagem();

            }
        }

        /// <summary>
        /// Marks every checked grid row for resend. The link is enabled only while sending is
        /// paused.
        /// </summary>
        private void lblReenviaImagem_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            int iRegistros = 0;
            gridProdutos.Refresh();
            // The first loop only counts checked rows, so nothing is written when none are
            // selected.
            foreach (DataGridViewRow oLinha in gridProdutos.Rows)
            {
                // FormattedValue of a checkbox cell is a bool, so the cast holds for unchecked
                // rows too.
                if ((bool)oLinha.Cells["Sel."].FormattedValue)
                {
                    iRegistros++;
                }
            }

            if (iRegistros > 0)
            {
                OleDbConnection cnnConectaOleDB = new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConfigurationManager.AppSettings["BancoFotos"]);
                cnnConectaOleDB.Open();
                foreach (DataGridViewRow oLinha in gridProdutos.Rows)
                {
                    if ((bool)oLinha.Cells["Sel."].FormattedValue)
                    {
                        string idx = oLinha.Cells["Id"].Value.ToString();

                        // Clears all status flags and Envios and sets Reenvio=1. The next pass
                        // then picks the row up again, deletes the remote copy first and stamps
                        // DateReenv. StatusConf is left unchanged, and the pass only takes rows
                        // where it is 1.
                        cSQL = "UPDATE tblFotos SET StatusFtpNet=0, StatusFtpBr=0, StatusUpd=0, Envios=0, Reenvio=1 WHERE Id=?";
                        OleDbCommand cmdUp = new OleDbCommand(cSQL, cnnConectaOleDB);
                        cmdUp.Parameters.AddWithValue("@Id", idx);
                        cmdUp.ExecuteNonQuery();
                        cmdUp.Dispose();

                        // Cells 6 to 9 are NET, UPD, BR and Status, in the order PreencheGrid adds
                        // them.
                        gridProdutos.Rows[oLinha.Index].Cells[6].Value = "N";
                        gridProdutos.Rows[oLinha.Index].Cells[7].Value = "N";
                        gridProdutos.Rows[oLinha.Index].Cells[8].Value = "N";
                        gridProdutos.Rows[oLinha.Index].Cells[9].Value = "Não enviado";
                        gridProdutos.Refresh();

                    }
                }

                // Sending stays paused after this, so the marked rows are only processed once the
                // user clicks the pause link again to resume.
                MessageBox.Show("Foram enviados " + iRegistros + " produtos para lista de reenvios de imagem. Não se esqueça de reativar os envios.", "Reenvia imagens", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                lblReenviaImagem.Enabled = false;

                cnnConectaOleDB.Dispose();
                cnnConectaOleDB.Close();

            }
            else
            {
                MessageBox.Show("Selecione pelo menos um produto para reenvio da imagem.", "Reenvia imagens", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

        }

        /// <summary>
        /// The pause state is held in the link text itself. Changing the "Pausar envio" text in the
        /// designer would break this toggle.
        /// </summary>
        private void lblPausarEnvio_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (lblPausarEnvio.Text == "Pausar envio")
            {
                timer1.Enabled = false;
                lblPausarEnvio.Text = "Reativar envio";
                // The next tick overwrites the status text, so the marker lasts only while paused.
                tsslStatus.Text = tsslStatus.Text + " (ENVIO PAUSADO)";
                lblReenviaImagem.Enabled = true;
            }
            else
            {
                timer1.Enabled = true;
                lblPausarEnvio.Text = "Pausar envio";
                lblReenviaImagem.Enabled = false;
            }

        }

        /// <summary>
        /// Returns true when a request to the URL gets any response, and false when creating the
        /// request or getting the response throws. It works for any scheme WebRequest supports.
        /// </summary>
        public bool ExisteFileFTP(String URL)
        {

            try
            {
                WebRequest request = WebRequest.Create(URL);
                WebResponse response = request.GetResponse();
                response.Close();
            }
            catch (Exception)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Double-clicking opens the original file (column 14) or the final file (column 15) on
        /// this computer. A double-click on any other column opens the image's URL on the
        /// configured image server.
        /// </summary>
        private void gridProdutos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative RowIndex or ColumnIndex comes from a header cell, which has no file to
            // open.
            if (gridProdutos.RowCount > 0 && e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // Abre arquivo do computador
                if (gridProdutos.Columns[e.ColumnIndex].Name == "dPathArq")
                {
                    if (gridProdutos.Rows[e.RowIndex].Cells[14].Value.ToString() != "")
                    {
                        if (File.Exists(gridProdutos.Rows[e.RowIndex].Cells[14].Value.ToString()))
                        {
                            // The working directory is the file's own folder, and the file name
                            // alone is passed to Process.Start.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                            {
                                WorkingDirectory = Path.GetDirectoryName(gridProdutos.Rows[e.RowIndex].Cells[14].Value.ToString()),
                                FileName = Path.GetFileName(gridProdutos.Rows[e.RowIndex].Cells[14].Value.ToString())
                            });
                        }
                        else
                        {
                            MessageBox.Show("Arquivo não localizado no caminho: " + gridProdutos.Rows[e.RowIndex].Cells[14].Value.ToString().ToUpper() + "", "Exibe imagem", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
                else if (gridProdutos.Columns[e.ColumnIndex].Name == "dNomeArq")
                {
                    if (gridProdutos.Rows[e.RowIndex].Cells[15].Value.ToString() != "")
                    {
                        if (File.Exists(gridProdutos.Rows[e.RowIndex].Cells[15].Value.ToString()))
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                            {
                                WorkingDirectory = Path.GetDirectoryName(gridProdutos.Rows[e.RowIndex].Cells[15].Value.ToString()),
                                FileName = Path.GetFileName(gridProdutos.Rows[e.RowIndex].Cells[15].Value.ToString())
                            });
                        }
                        else
                        {
                            MessageBox.Show("Arquivo não localizado no caminho: " + gridProdutos.Rows[e.RowIndex].Cells[15].Value.ToString().ToUpper() + "", "Exibe imagem", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }

                }
                else
                {
                    // Abre arquivo no Servidor
                    if (gridProdutos.Rows[e.RowIndex].Cells[15].Value.ToString() != "")
                    {
                        System.Diagnostics.Process.Start("http://" + ConfigurationManager.AppSettings["ServidorImagens"] + "/upload/produtos/big/" + Path.GetFileName(gridProdutos.Rows[e.RowIndex].Cells[15].Value.ToString()) + "");
                    }

                }

            }
        }

        /// <summary>
        /// Sends an FTP delete for the given URI. It returns true once the server replies, and
        /// false for a non-FTP URI or any exception.
        /// </summary>
        public static bool DeleteFileOnFtpServer(Uri serverUri, string ftpUsername, string ftpPassword)
        {
            // The serverUri parameter should use the ftp:// scheme.
            // It contains the name of the server file that is to be deleted.
            // Example: ftp://contoso.com/someFile.txt. 

            try
            {

                // WebRequest.Create returns an FtpWebRequest only for ftp URIs, so this check
                // comes before the cast below.
                if (serverUri.Scheme != Uri.UriSchemeFtp)
                {
                    return false;
                }

                // Get the object used to communicate with the server.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(serverUri);
                request.Credentials = new NetworkCredential(ftpUsername, ftpPassword);
                request.Method = WebRequestMethods.Ftp.DeleteFile;

                // GetResponse sends the delete command. A server error reply, such as a missing
                // file, throws and makes the method return false.
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                response.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
