Shader "Defaut/Motion" {}
