-- The system database, built into Template/System.mys beside each program's bin folder.
-- Images are a blank 16x16 PNG placeholder; ProjectTemplate is the blank project built from Project.sql.
create table DBInfo (DBID text primary key, Name text, Picture blob, ProjectTemplate blob, Key blob, Code blob);
create table CategoryDict (ID integer primary key asc autoincrement unique, Name varchar(64), IsSummary bit);
create table Cat1Dict (ID integer primary key autoincrement, Name text, Token text, NO text);
create table Cat2Dict (ID integer primary key autoincrement, Name text, Token text, NO text);
create table Cat3Dict (ID integer primary key autoincrement, Name text, Token text, NO text);
create table Cat4Dict (ID integer primary key autoincrement, Name text, Token text, NO text);
create table FileTypeDict (ID integer primary key autoincrement, Name text, Extension text, Handler bit);
create table OptionTextDict (ID integer primary key autoincrement, Name text, Var text, Text text, IsUser bit default 0);
create table ProjectInfoTypeDict (ID integer primary key autoincrement, Name text);
create table RefStandardDict (ID integer primary key autoincrement, Name text);
create table TemplateDict (TemplateUniqueID text primary key, Name text, ReleaseDate datetime, TemplateFile text);
create table TreeNodeImageDict (ID integer primary key autoincrement, Token text, Image blob);
create table TreeNodeTypeDict (ID integer primary key autoincrement, Name text);

insert into DBInfo(DBID,Name,Picture,ProjectTemplate,Key,Code)
  values('6f1c2e9a-3d4b-4a8e-9c21-5b7d0e4f8a13','系统数据库',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082',readfile('Project.blank'),null,null);
insert into CategoryDict(ID,Name,IsSummary) values(1,'原始记录',0),(2,'检验批',0),(3,'检验批汇总表',1);
insert into Cat1Dict(ID,Name,Token,NO) values(1,'建筑工程','01','1'),(2,'安装工程','02',null);
insert into Cat2Dict(ID,Name,Token,NO) values(1,'地基与基础','0101','1'),(2,'主体结构','0102','2'),(3,'给水排水','0201','1');
insert into Cat3Dict(ID,Name,Token,NO) values(1,'土方开挖','010101','1'),(2,'混凝土','010201','2');
insert into Cat4Dict(ID,Name,Token,NO) values(1,'合格','A','1'),(2,'不合格','B',null);
insert into FileTypeDict(ID,Name,Extension,Handler) values(1,'CELL表格','cll',1),(2,'CELL表格','myc',1),(3,'WORD文档','doc',0);
insert into OptionTextDict(ID,Name,Var,Text,IsUser) values(1,'天气','WEATHER','晴;阴;雨',0);
insert into ProjectInfoTypeDict(ID,Name) values(1,'项目信息'),(2,'施工单位');
insert into RefStandardDict(ID,Name) values(1,'GB 50300'),(2,'GB 50204');
insert into TreeNodeTypeDict(ID,Name) values(1,'文件夹');
insert into TreeNodeImageDict(ID,Token,Image) values(1,'文件夹关闭',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),(2,'CELL表格',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),(3,'WORD文档',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),
  (4,'BMP文件',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),(5,'JPG文件',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),(6,'WMF文件',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),(7,'PDF文件',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),(8,'HTML文件',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),
  (9,'汇总文件',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),(10,'文本文件',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082'),(11,'用户文档',X'89504e470d0a1a0a0000000d494844520000001000000010080200000090916836000000144944415478da63f84f226018d530aa61f86a0000afadfd1f6de8a0ca0000000049454e44ae426082');
