-- Esquema da base de dados (a base de dados provisória em SQLite, servida pelo stand-in de OleDb em stubs/)
create table tblUtilizadores (codUtilizador integer primary key, nome varchar(50), tipoUtilizador integer, login varchar(20), password varchar(20));
create table tblTarifarios (codTarifario integer primary key, tipoTarifario varchar(1), descricao varchar(50), dataInicioTarifario datetime, valorComissao double);
create table tblTarifarioDetalhe (codTarifario integer, tarifarioSemana bit, indicativoRedeDestino varchar(10), redeFixa bit, periodo varchar(20), custo double, horaInicio integer);
create table tblCartoes (codCartao integer primary key, codCliente integer, numeroTelefoneAssociado integer, dataEmissao datetime, saldoActual double, cancelado bit, tarifario integer);
create table tblComunicacoesEfectuadas (codComunicacao integer primary key, codCartao integer, codTarifario integer, activa bit, instanteInicio datetime, instanteFim datetime, numeroOrigem varchar(20), numeroDestino varchar(20), precoPorSegundo double, tipoComunicacao varchar(20));
create table tblClientes (codCliente integer primary key, nome varchar(50), morada varchar(100), numeroContribuinte varchar(11), numeroBI varchar(11));
create table tblFacturas (codFactura integer primary key, codCartao integer, dataInicio datetime, dataFim datetime, valorTotal double);

-- O primeiro administrador (tipoUtilizador 1): nenhuma operação cria utilizadores
insert into tblUtilizadores (nome, tipoUtilizador, login, password) values ('Administrador', 1, 'admin', 'admin');
