-- Store database (mivino); on the shop's PC SQL Server, here a SQLite file behind stubs/sqlserver.py.
CREATE TABLE Sebos_Produtos (
    ProdutoID INTEGER PRIMARY KEY,
    Imagem TEXT,
    ML_Upd INTEGER,
    B2W_Upd INTEGER,
    SP_Upd INTEGER,
    SHP_Upd INTEGER,
    EV_Upd INTEGER,
    SO_Upd INTEGER
);
CREATE TABLE Sebos_Produtos_Imagens (
    ProdutoID INTEGER,
    Imagem TEXT
);
