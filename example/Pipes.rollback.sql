drop table if exists EX_MEASURE;
drop table if exists EX_MEASURE_UNIT;
drop table if exists EX_DOMAIN;
drop table if exists EX_UNIT_SYSTEM;
drop table if exists EX_DOMAIN_IN_US;
drop table if exists EX_MATERIAL;
drop table if exists EX_PIPE;
drop table if exists EX_SECTION;
