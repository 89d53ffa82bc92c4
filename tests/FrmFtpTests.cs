/*
 * Drives a real frmFtp against SQLite files, local image folders and an FTP server folder, then
 * checks the grid, the database rows, the files on both sides and the FTP log. The constructor
 * rebuilds this shared state before each test, and the assembly attribute runs the tests one at a
 * time because they all use the same files. Open must come first: it creates the form that Get,
 * Call and Cells read through reflection, and it starts a timer that closes every message box and
 * records its caption in messages. Query reads and writes the databases directly, beside the
 * form's own connections.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ftp_img.Tests
{
    // Runs frmFtp as Program does, on the folder run/test and the servers that "./run.sh test" starts.
    public class FrmFtpTests : IDisposable
    {
        /// <summary>
        /// Holds tblFotos; it is deleted and rebuilt from db/bdsgen.sql before each test.
        /// </summary>
        const string Fotos = "run/test/bdsgen.db";
        /// <summary>
        /// Holds Sebos_Produtos and Sebos_Produtos_Imagens; both tables are emptied before each
        /// test.
        /// </summary>
        const string Store = "run/test/mivino.db";
        /// <summary>
        /// Local folder for source images and for the renamed final files; the trailing slash
        /// matters because file names are appended by concatenation.
        /// </summary>
        const string Images = "run/test/IMG/";
        /// <summary>
        /// Folder that the FTP server exposes as web/upload/produtos/big, so uploads can be checked
        /// as plain files.
        /// </summary>
        const string Remote = "run/test/ftp/Web/upload/produtos/big/";
        /// <summary>
        /// Stays null until Open runs, which is how Dispose tells whether a test showed the form.
        /// </summary>
        frmFtp form;
        Timer closer;
        /// <summary>
        /// Captions of the closed message boxes, in the order the timer found them.
        /// </summary>
        readonly List<string> messages = new List<string>();

        /// <summary>
        /// Climbs from the test binary's folder until it finds run.sh, so that every relative path
        /// in this class resolves from that folder.
        /// </summary>
        static FrmFtpTests()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "run.sh")))
            {
                root = Path.GetDirectoryName(root);
            }
            Environment.CurrentDirectory = root;
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so this setup runs before every test.
        /// </summary>
        public FrmFtpTests()
        {
            File.Delete(Fotos);
            Query(Fotos, File.ReadAllText("db/bdsgen.sql"));
            Query(Store, "DELETE FROM Sebos_Produtos; DELETE FROM Sebos_Produtos_Imagens");
            foreach (string file in Directory.GetFiles(Images).Concat(Directory.GetFiles(Remote)))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Disposes the timer before closing the form, so no tick runs against a closed form.
        /// </summary>
        public void Dispose()
        {
            if (form != null)
            {
                closer.Dispose();
                form.Close();
                form.Dispose();
            }
        }

        /// <summary>
        /// Opens a fresh connection for each call and can run several statements at once. It
        /// returns every result row with each cell as a string, and an empty list for statements
        /// that return no rows.
        /// </summary>
        static List<string[]> Query(string database, string sql)
        {
            var rows = new List<string[]>();
            using (var connection = new SqliteConnection("Journal Mode=WAL;Data Source=" + database))
            {
                connection.Open();
                using (var reader = new SqliteCommand(sql, connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A NULL cell becomes an empty string, because DBNull.ToString returns "".
                        rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader[i].ToString()).ToArray());
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Inserts a tblFotos row whose NomeArq is produto_789_ordem.jpg; for example, Photo(2, 10,
        /// 2, ...) gives "10_789_2.jpg". The status flags default to 0, so the row counts as not
        /// yet sent.
        /// </summary>
        static void Photo(int id, int produto, int ordem, string caminho, int statusFtpNet = 0, int statusUpd = 0)
        {
            Query(Fotos, "INSERT INTO tblFotos (Id, ProdutoID, Ordem, CodigoBarras, Nome, Caminho, NomeArq, StatusConf, StatusFtpNet, StatusUpd, ML_Status, SP_Status, EV_Status) VALUES ("
                + id + ", " + produto + ", " + ordem + ", '789', 'Livro', '" + caminho + "', '" + produto + "_789_" + ordem + ".jpg', 1, " + statusFtpNet + ", " + statusUpd + ", 1, 1, 1)");
        }

        /// <summary>
        /// Writes size pseudo-random bytes seeded with size, so two files of the same size have the
        /// same content. The content is not a real image.
        /// </summary>
        static string Source(string name, int size)
        {
            var bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(Images + name, bytes);
            return Images + name;
        }

        void Open()
        {
            form = new frmFtp();
            form.Show();
            // Closes every message box the form shows, so that none is left hanging, and keeps its caption.
            closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                // ToList takes a copy because closing a box changes Application.OpenForms while it
                // is being walked.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    messages.Add(box.Text);
                    box.Close();
                }
            };
            closer.Start();
            // Processes pending window messages so the form has finished showing before the test
            // goes on.
            Application.DoEvents();
        }

        /// <summary>
        /// Reads a private instance field of the form; a name with no matching field makes GetField
        /// return null.
        /// </summary>
        T Get<T>(string field)
        {
            return (T)typeof(frmFtp).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Invokes a private instance method; exceptions from it surface wrapped in
        /// TargetInvocationException.
        /// </summary>
        void Call(string method, params object[] args)
        {
            typeof(frmFtp).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>
        /// Counts the lines in the FTP server log that hold a DELE command for the name; tests
        /// compare the count before and after a cycle.
        /// </summary>
        static int Deletes(string name)
        {
            return File.ReadLines("run/test/ftp.log").Count(l => l.Contains("DELE ") && l.Contains(name));
        }

        /// <summary>
        /// Returns the given column indexes of one grid row as strings, in the order asked.
        /// </summary>
        string[] Cells(int row, params int[] columns)
        {
            var grid = Get<DataGridView>("gridProdutos");
            return columns.Select(c => grid.Rows[row].Cells[c].Value.ToString()).ToArray();
        }

        [Fact]
        public void StartShowsTheGridColumnsAndStartsTheCountdown()
        {
            Open();

            var grid = Get<DataGridView>("gridProdutos");
            Assert.Equal(new[] { "Sel.", "Id", "Ordem", "ProdutoID", "Código de Barras", "Título", "NET", "UPD", "BR", "Status", "dUsuario", "dDataCad", "dDataEnvio", "dDataReenvio", "dPathArq", "dNomeArq" },
                grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
            Assert.True(Get<Timer>("timer1").Enabled);
            Assert.Equal("NET", Get<ToolStripStatusLabel>("tsslNET").Text);
            Assert.Equal("BR", Get<ToolStripStatusLabel>("tsslBR").Text);
        }

        /// <summary>
        /// Id 2 is inserted last, so it shows as row 0: the grid lists newest first. For the sent
        /// photo, columns 14 and 15 show the Images folder plus NomeArq, while the unsent one shows
        /// its Caminho.
        /// </summary>
        [Fact]
        public void GridListsNewestFirstAndFiltersBySentStatus()
        {
            Photo(1, 10, 1, "", statusFtpNet: 1, statusUpd: 1);
            Photo(2, 20, 1, "/fotos/a.jpg");
            Open();

            Assert.Equal(new[] { "2", "N", "N", "N", "Não Enviado", "/fotos/a.jpg" }, Cells(0, 1, 6, 7, 8, 9, 14));
            Assert.Equal(new[] { "1", "S", "S", "N", "Enviado", Images + "10_789_1.jpg", Images + "10_789_1.jpg" }, Cells(1, 1, 6, 7, 8, 9, 14, 15));

            var grid = Get<DataGridView>("gridProdutos");
            // Each radio button refilters the grid as soon as it is checked.
            Get<RadioButton>("rbEnviado").Checked = true;
            Assert.Equal(new[] { "1" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value.ToString()));
            Get<RadioButton>("rbNaoEnviado").Checked = true;
            Assert.Equal(new[] { "2" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value.ToString()));
            Get<RadioButton>("rbTodos").Checked = true;
            Assert.Equal(2, grid.RowCount);
        }

        [Fact]
        public void PauseStopsTheCountdownAndAllowsResendUntilResumed()
        {
            Open();
            var pausar = Get<LinkLabel>("lblPausarEnvio");

            // The handler ignores its sender and event arguments, so nulls are passed; each call
            // toggles between paused and running.
            Call("lblPausarEnvio_LinkClicked", null, null);
            Assert.Equal("Reativar envio", pausar.Text);
            Assert.False(Get<Timer>("timer1").Enabled);
            Assert.True(Get<LinkLabel>("lblReenviaImagem").Enabled);

            Call("lblPausarEnvio_LinkClicked", null, null);
            Assert.Equal("Pausar envio", pausar.Text);
            Assert.True(Get<Timer>("timer1").Enabled);
            Assert.False(Get<LinkLabel>("lblReenviaImagem").Enabled);
        }

        /// <summary>
        /// With no row ticked, resending only shows a warning box and changes nothing. Ticking row
        /// 1, which is Id 1 because of newest-first order, resets that photo's flags and Envios to
        /// 0 and sets Reenvio to 1.
        /// </summary>
        [Fact]
        public void ResendMarksTickedRowsAndOnlyWarnsWithoutTicks()
        {
            Photo(1, 10, 1, "", statusFtpNet: 1, statusUpd: 1);
            Photo(2, 20, 1, "", statusFtpNet: 1, statusUpd: 1);
            Query(Fotos, "UPDATE tblFotos SET StatusFtpBr=1, Envios=2");
            Open();
            Call("lblPausarEnvio_LinkClicked", null, null);

            Call("lblReenviaImagem_LinkClicked", null, null);
            Assert.Equal(new[] { "Reenvia imagens" }, messages);
            Assert.Equal(new[] { "1,1,1,2,0", "1,1,1,2,0" }, Query(Fotos, "SELECT StatusFtpNet, StatusFtpBr, StatusUpd, Envios, Reenvio FROM tblFotos ORDER BY Id").Select(r => string.Join(",", r)));

            Get<DataGridView>("gridProdutos").Rows[1].Cells[0].Value = true;
            Call("lblReenviaImagem_LinkClicked", null, null);
            Assert.Equal(new[] { "Reenvia imagens", "Reenvia imagens" }, messages);
            Assert.Equal(new[] { "0,0,0,0,1", "1,1,1,2,0" }, Query(Fotos, "SELECT StatusFtpNet, StatusFtpBr, StatusUpd, Envios, Reenvio FROM tblFotos ORDER BY Id").Select(r => string.Join(",", r)));
            // The grid row is updated in place to match, while the unticked row keeps its values.
            Assert.Equal(new[] { "N", "N", "N", "Não enviado" }, Cells(1, 6, 7, 8, 9));
            Assert.Equal(new[] { "S", "S", "S", "Enviado" }, Cells(0, 6, 7, 8, 9));
            Assert.False(Get<LinkLabel>("lblReenviaImagem").Enabled);
        }

        [Fact]
        public void DoubleClickOnAMissingFinalFileSaysItIsNotFound()
        {
            Photo(1, 10, 1, "");
            Open();

            // Column 15 is dNomeArq; no final file 10_789_1.jpg exists in Images, so only the
            // not-found box appears.
            Call("gridProdutos_CellDoubleClick", null, new DataGridViewCellEventArgs(15, 0));
            Assert.Equal(new[] { "Exibe imagem" }, messages);
        }

        /// <summary>
        /// Ordem 1 fills Imagem in Sebos_Produtos, and any other Ordem goes to
        /// Sebos_Produtos_Imagens.
        /// </summary>
        [Fact]
        public void SendRecordsTheNameInTheStoreDatabase()
        {
            string source = Source("a.jpg", 1000);
            Photo(1, 10, 1, source, statusFtpNet: 1);
            Photo(2, 10, 2, source, statusFtpNet: 1);
            Query(Store, "INSERT INTO Sebos_Produtos (ProdutoID, ML_Upd, B2W_Upd, SP_Upd, SHP_Upd, EV_Upd, SO_Upd) VALUES (10, 0, 0, 0, 0, 0, 0)");
            Open();

            Call("EnviaImagem");
            // Clearing StatusUpd makes the second cycle record photo 2 again; the Single assertion
            // shows it is not added twice.
            Query(Fotos, "UPDATE tblFotos SET StatusUpd=0 WHERE Id=2");
            Call("EnviaImagem");

            Assert.Equal(new[] { "10", "10_789_1.jpg", "1", "0", "1", "0", "1", "1" }, Query(Store, "SELECT * FROM Sebos_Produtos").Single());
            Assert.Equal(new[] { "10", "10_789_2.jpg" }, Query(Store, "SELECT * FROM Sebos_Produtos_Imagens").Single());
            Assert.All(Query(Fotos, "SELECT StatusUpd, DateEnv <> '' FROM tblFotos"), r => Assert.Equal(new[] { "1", "1" }, r));
        }

        /// <summary>
        /// The small file is copied unchanged, but the bitmap is re-encoded: its final file starts
        /// with the JPEG marker FF D8 while keeping the .bmp name. Product 30 has a missing source
        /// file, and after the cycle neither of its rows remains in tblFotos or in the grid.
        /// </summary>
        [Fact]
        public void SendCycleMakesUploadsAndRecordsEachPhoto()
        {
            string small = Source("small.jpg", 1000);
            string big = Images + "big.bmp";
            using (var bitmap = new Bitmap(400, 300))
            {
                var random = new Random(1);
                for (int x = 0; x < 400; x++)
                    for (int y = 0; y < 300; y++)
                        bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                bitmap.Save(big, ImageFormat.Bmp);
            }
            Photo(1, 10, 1, small);
            Photo(2, 10, 2, big);
            Photo(3, 30, 1, Images + "missing.jpg");
            Photo(4, 30, 2, small);
            Query(Store, "INSERT INTO Sebos_Produtos (ProdutoID) VALUES (10)");
            Open();

            Call("EnviaImagem");

            Assert.Equal(File.ReadAllBytes(small), File.ReadAllBytes(Images + "10_789_1.jpg"));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Images + "10_789_2.bmp").Take(2));
            Assert.Equal(File.ReadAllBytes(Images + "10_789_2.bmp"), File.ReadAllBytes(Remote + "10_789_2.bmp"));
            Assert.Equal(File.ReadAllBytes(small), File.ReadAllBytes(Remote + "10_789_1.jpg"));
            var rows = Query(Fotos, "SELECT Id, NomeArq, StatusFtpNet, StatusUpd, StatusFtpBr, DateEnv <> '' FROM tblFotos ORDER BY Id");
            Assert.Equal(new[] { "1,10_789_1.jpg,1,1,1,1", "2,10_789_2.bmp,1,1,1,1" }, rows.Select(r => string.Join(",", r)));
            Assert.Equal("10_789_1.jpg", Query(Store, "SELECT Imagem FROM Sebos_Produtos").Single()[0]);
            Assert.Equal(new[] { "10", "10_789_2.bmp" }, Query(Store, "SELECT * FROM Sebos_Produtos_Imagens").Single());
            Assert.Equal(Color.Black, Get<ToolStripStatusLabel>("tsslNET").ForeColor);
            Assert.Equal(2, Get<DataGridView>("gridProdutos").RowCount);
        }

        [Fact]
        public void FtpFailureTurnsNetRedAndSkipsTheStore()
        {
            Photo(1, 10, 2, Source("a.jpg", 1000));
            Open();
            // Moving the upload folder away makes the FTP upload fail; finally puts it back so
            // later tests find it even if the call throws.
            Directory.Move("run/test/ftp/Web/upload", "run/test/ftp/Web/off");
            try
            {
                Call("EnviaImagem");
            }
            finally
            {
                Directory.Move("run/test/ftp/Web/off", "run/test/ftp/Web/upload");
            }

            // The local copy still succeeds (StatusFtpBr 1), but StatusFtpNet and StatusUpd stay 0
            // and nothing reaches the store.
            Assert.Equal(new[] { "0", "0", "1" }, Query(Fotos, "SELECT StatusFtpNet, StatusUpd, StatusFtpBr FROM tblFotos").Single());
            Assert.Equal(Color.Red, Get<ToolStripStatusLabel>("tsslNET").ForeColor);
            Assert.Empty(Query(Store, "SELECT * FROM Sebos_Produtos_Imagens"));

            // The failed upload closed the final file, so the next cycle can delete and replace it.
            File.OpenWrite(Images + "10_789_2.jpg").Close();
        }

        /// <summary>
        /// Sends once, pauses, ticks the row, resends and resumes. It then puts stale content on
        /// the server, so that a match with the source after the next cycle proves the file was
        /// replaced.
        /// </summary>
        [Fact]
        public void ResentPhotoIsDeletedOnTheServerAndSentAgain()
        {
            Photo(1, 10, 2, Source("a.jpg", 1000));
            Open();
            Call("EnviaImagem");
            Call("lblPausarEnvio_LinkClicked", null, null);
            Get<DataGridView>("gridProdutos").Rows[0].Cells[0].Value = true;
            Call("lblReenviaImagem_LinkClicked", null, null);
            File.WriteAllText(Remote + "10_789_2.jpg", "old");
            Call("lblPausarEnvio_LinkClicked", null, null);
            int deletes = Deletes("10_789_2.jpg");

            Call("EnviaImagem");

            Assert.Equal(File.ReadAllBytes(Images + "a.jpg"), File.ReadAllBytes(Remote + "10_789_2.jpg"));
            // Exactly one new DELE for the file appears in the log, so the remote file was deleted
            // before the new upload.
            Assert.Equal(deletes + 1, Deletes("10_789_2.jpg"));
            var row = Query(Fotos, "SELECT StatusFtpNet, StatusUpd, DateReenv <> '' FROM tblFotos").Single();
            Assert.Equal(new[] { "1", "1", "1" }, row);
        }

        [Fact]
        public void ErrorInACycleShowsItDeletesTheRowAndExits()
        {
            Photo(1, 10, 1, Source("a.jpg", 1000));
            // A 400000-byte file of random bytes makes the cycle fail for this photo.
            Photo(2, 20, 1, Source("broken.jpg", 400000));
            Open();

            Call("EnviaImagem");
            Assert.Equal(new[] { "Erro Envia Imagem" }, messages);
            Assert.Equal(new[] { "1" }, Query(Fotos, "SELECT Id FROM tblFotos").Single());
            // After the error box, the form is no longer visible and the failing photo's row is
            // gone.
            Assert.False(form.Visible);
        }

        [Fact]
        public void FtpDeleteAndWebAddressCheckAnswerWhetherTheFileIsThere()
        {
            string ftp = "ftp://" + ConfigurationManager.AppSettings["ServidorFtp"] + "/web/upload/produtos/big/";
            string web = "http://" + ConfigurationManager.AppSettings["ServidorImagens"] + "/upload/produtos/big/";
            File.WriteAllText(Remote + "x.jpg", "x");
            Open();

            // ExisteFileFTP checks the file through its web address rather than through FTP.
            Assert.True(form.ExisteFileFTP(web + "x.jpg"));
            Assert.True(frmFtp.DeleteFileOnFtpServer(new Uri(ftp + "x.jpg"), "<ftp-user>", "<ftp-password>"));
            Assert.False(File.Exists(Remote + "x.jpg"));
            Assert.False(form.ExisteFileFTP(web + "x.jpg"));
            // Deleting a file that is already gone returns false, and so does an http address.
            Assert.False(frmFtp.DeleteFileOnFtpServer(new Uri(ftp + "x.jpg"), "<ftp-user>", "<ftp-password>"));
            Assert.False(frmFtp.DeleteFileOnFtpServer(new Uri(web + "x.jpg"), "<ftp-user>", "<ftp-password>"));
        }
    }
}
