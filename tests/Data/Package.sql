-- An upgrade package for the library of Template.sql (same unique id; TemplateDate equals its ReleaseDate).
create table UTemplateInfo (TemplateUniqueID text, Name text, TemplateDate datetime, ReleaseDate datetime, Comment text);
create table UTree (ID integer primary key, Name text, TypeID integer);
create table UTreeNode (ID integer primary key, TreeID integer, ParentID integer, SeqNO integer, TreeNodeTypeID integer, ImageID integer,
  NodeName text, TemplateID integer, ObjectID integer, Path text, NodeTag text, Memo text, BHSet varchar(256));
create table UTemplate (ID integer primary key, Name text, ObjectTypeID integer, FileTypeID integer, Serial text, CategoryID integer,
  Cat1ID integer, Cat2ID integer, Cat3ID integer, Cat4ID integer, ObjectStatusID integer, Data blob, Inc blob, Is50300 bit);
create table USummarySettings (ID integer primary key, Name text, Value text, Data blob);
create table UScript (ID integer primary key, ExecType integer, ConditionSql text, ConditionResult text, UpdateSql text);

insert into UTemplateInfo values('tpl-a','Sample library','2020-05-01 08:30:00','2021-02-03 10:00:00','Second edition');
insert into UTree values(1,'Records 2021',1);
insert into UTreeNode(ID,TreeID,ParentID,SeqNO,TreeNodeTypeID,ImageID,NodeName,TemplateID,BHSet) values
  (1,1,0,1,1,1,'Foundations',null,null),
  (2,1,1,1,7,2,'Excavation check',1,'01'),
  (3,1,1,2,2,3,'Concrete pour',3,null);
insert into UTemplate values
  (1,'Excavation check v2',1,1,'010101',2,1,1,1,2,0,X'0102',X'03',0),
  (3,'Concrete pour',1,3,'010201',2,1,2,2,1,0,X'0405',null,1);
insert into USummarySettings values(1,'Batch summary 2021','A;B;C',null);
insert into UScript values
  (1,1,'select count(*) from template where id=3','0','update template set serial=''pre'' where id=2'),
  (2,1,'select count(*) from template','99','update template set name=''never'''),
  (3,2,null,null,'update templateinfo set name=''Sample library 2021''');
