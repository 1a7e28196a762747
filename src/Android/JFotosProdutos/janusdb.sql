CREATE TABLE IF NOT EXISTS prod_imagem (Produto INTEGER, Imagem TEXT, Imagem2 TEXT);
