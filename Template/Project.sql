-- The blank project: built into dbinfo.ProjectTemplate of System.mys, the bytes NewProject copies.
create table Project (ID integer primary key autoincrement, Name text, DBID text, CreateDate datetime, LastModifyDate datetime);
create table Tree (ID integer primary key autoincrement, Name text, TypeID integer);
create table TreeNode (ID integer primary key autoincrement, TreeID integer, ParentID integer, SeqNO integer, TreeNodeTypeID integer,
  ImageID integer, NodeName text, TemplateUniqueID text, TemplateID integer, ObjectID integer, Path text, NodeTag text,
  Memo varchar(1024), BHSet varchar(256));
create table Object (ID integer primary key autoincrement, Name text, Serial text, ObjectTypeID integer, FileTypeID integer,
  CategoryID integer, Cat1ID integer, Cat2ID integer, Cat3ID integer, Cat4ID integer, Cat3Token varchar(64), S_Flag integer,
  ObjectStatusID integer, Data blob, Inc blob, LastModifyDate datetime, CreateDate datetime, UserID integer,
  IsPartSummary bit, Is50300 bit);
create table ObjectAttach (ObjectID integer not null,Col integer not null,Row integer not null,Sheet integer not null,TypeID integer not null,Data blob,Primary Key(ObjectID, Col, Row, Sheet));
create table RawObject(ID integer not null,Sheet integer not null,ObjectID integer not null,TemplateID integer not null, Primary Key(ID,Sheet));
create table ObjectPtr (ID integer primary key autoincrement, TemplateID integer, TemplateName text, TotalNum integer);
create table ProjectInfoDict (ID integer primary key autoincrement, Name text, Token text, NewToken varchar(32), TheValue text, IsUser bit default 0);
create table LocalVarDict (ID integer primary key autoincrement, Name text, Var text, TheValue text);

insert into Tree(ID,Name,TypeID) values(1,'工程目录',1);
insert into ProjectInfoDict(Name,Token,NewToken,TheValue,IsUser) values('项目信息:单位工程名称','XM2','XM-DWGCMC','',0);
