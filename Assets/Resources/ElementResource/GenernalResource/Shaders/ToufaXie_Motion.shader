Shader "ToufaXie/Motion" {}
