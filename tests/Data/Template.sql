-- A small template library: one templateinfo row, a tree, template nodes of types 1 (folder), 2 and 7, templates and a summary setting.
create table TemplateInfo (TemplateUniqueID text, Name text, ReleaseDate datetime);
create table Tree (ID integer primary key autoincrement, Name text, TypeID integer);
create table TreeNode (ID integer primary key autoincrement, TreeID integer, ParentID integer, SeqNO integer, TreeNodeTypeID integer,
  ImageID integer, NodeName text, TemplateID integer, ObjectID integer, Path text, NodeTag text, Memo text, BHSet varchar(256));
create table Template (ID integer primary key autoincrement, Name text, ObjectTypeID integer, FileTypeID integer, Serial text,
  CategoryID integer, Cat1ID integer, Cat2ID integer, Cat3ID integer, Cat4ID integer, ObjectStatusID integer,
  Data blob, Inc blob, Is50300 bit);
create table SummarySettings (ID integer primary key autoincrement, Name text, Value text, Data blob);

insert into TemplateInfo values('TPL-A','Sample library','2020-05-01 08:30:00');
insert into Tree(ID,Name,TypeID) values(1,'Records',1);
insert into TreeNode(ID,TreeID,ParentID,SeqNO,TreeNodeTypeID,ImageID,NodeName,TemplateID,NodeTag,BHSet) values
  (1,1,0,1,1,1,'Foundations',null,'F',null),
  (2,1,1,1,7,2,'Excavation check',1,null,'P;Q'),
  (3,1,1,2,2,3,'Site diary',2,null,'A1;A2'),
  (4,1,0,99999999,4,1,'Recycle',null,null,null);
insert into Template(ID,Name,ObjectTypeID,FileTypeID,Serial,CategoryID,Cat1ID,Cat2ID,Cat3ID,Cat4ID,ObjectStatusID,Data,Inc,Is50300) values
  (1,'Excavation check',1,1,'010101',2,1,1,1,1,0,zeroblob(1200),X'0A0B',1),
  (2,'Site diary',1,3,'SG-01',2,1,2,2,0,0,X'010203',null,0);
insert into SummarySettings(ID,Name,Value,Data) values(1,'Batch summary','A;B',X'01'),(2,'Part summary','C',null);
